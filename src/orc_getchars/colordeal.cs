/*
 * Keeps a set of RGB colours: colorsingle holds one exact colour and colorlist stores distinct
 * ones, found by a linear scan.
 */
using System.Collections.Generic;

namespace orc_getchars
{
    //存储一个colorsingle
    public class colorsingle
    {
        private byte red; private byte green; private byte blue;
        public colorsingle(byte r, byte g, byte b)
        {
            red = r; green = g; blue = b;
        }
        public bool iscolor(byte r,byte g,byte b)
        {
            // Matches only when all three channels are equal, with no tolerance.
            if (red==r&&green==g&&blue==b)
                return true;
            return false;
        }
        public byte showred()
        {
            return red;
        }
        public byte showgreen()
        {
            return green;
        }
        public byte showblue()
        {
            return blue;
        }
    }
    //列表
    public class colorlist
    {
        private List<colorsingle> list;
        public colorlist()
        {
            list = new List<colorsingle>();
        }
        public void clear()
        {
            list.Clear();
        }
        public bool ishavecolor(byte r,byte g,byte b)
        {
            foreach (colorsingle temp in list)
            {
                if (temp.iscolor(r, g, b))
                    return true;
            }
            return false;
        }
        public void add(byte r, byte g, byte b)
        {
            // A colour already present is ignored, so shownum counts distinct colours.
            if (!ishavecolor(r, g, b))
            {
                colorsingle temp = new colorsingle(r, g, b);
                list.Add(temp);
            }
        }
        /// <summary>
        /// Merges another list into this one, skipping colours already present; the other list's
        /// private entries are reachable because both are colorlist.
        /// </summary>
        public void add(colorlist temp)
        {
            foreach (colorsingle tem in temp.list)
            {
                add(tem.showred(), tem.showgreen(), tem.showblue());
            }
        }
        public int shownum()
        {
            return list.Count;
        }
    }
}
