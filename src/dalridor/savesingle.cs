/*
 * Holds one named entry: a sign string and its own copy of the byte payload, with a null payload
 * kept as null.
 */
using System;
using System.Runtime.CompilerServices;

namespace dalridor
{
    public class savesingle
    {
        public string sign;
        public byte[] con;

        public savesingle(string s, byte[] c)
        {
            sign = s;
            if (c != null)
            {
                con = new byte[c.Length];
                Array.Copy(c, con, c.Length);
            }
            else
                con = null;
        }
    }
}
