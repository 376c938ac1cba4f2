using System;

namespace dalridor
{
    //字节数组的比较、查找、替换
    public class belnelix_byte_function
    {
        //con从ben开始的len个字节和cmp的前len个字节相同
        public static bool byte_cmp(byte[] con, int ben, byte[] cmp, int len)
        {
            return byteifsame(con, ben, cmp, 0, len);
        }
        //同上，英文字母不分大小写
        public static bool byte_icmp(byte[] con, int ben, byte[] cmp, int len)
        {
            if (con == null || cmp == null || ben < 0)
                return false;
            if (ben + len > con.Length || len > cmp.Length)
                return false;
            for (int i = 0; i < len; i++)
            {
                if (lower(con[ben + i]) != lower(cmp[i]))
                    return false;
            }
            return true;
        }
        public static bool byte_icmp(byte[] con, byte[] cmp, int len)
        {
            return byte_icmp(con, 0, cmp, len);
        }
        static byte lower(byte b)
        {
            if (b >= 'A' && b <= 'Z')
                return (byte)(b + 32);
            return b;
        }
        //跳过前面不是数字的字节，读出后面的数字
        public static int bytetoint(byte[] con, int ben)
        {
            int ret = 0;
            int i = ben;
            while (i < con.Length && (con[i] < '0' || con[i] > '9'))
                i++;
            while (i < con.Length && con[i] >= '0' && con[i] <= '9')
            {
                ret = ret * 10 + (con[i] - '0');
                i++;
            }
            return ret;
        }
        public static bool byteifsame(byte[] a, int abegin, byte[] b, int bbegin, int len)
        {
            if (a == null || b == null || abegin < 0 || bbegin < 0)
                return false;
            if (abegin + len > a.Length || bbegin + len > b.Length)
                return false;
            for (int i = 0; i < len; i++)
            {
                if (a[abegin + i] != b[bbegin + i])
                    return false;
            }
            return true;
        }
        //find第一次出现的位置，没有返回-1
        public static int bytestr(byte[] con, byte[] find)
        {
            for (int i = 0; i + find.Length <= con.Length; i++)
            {
                if (byte_cmp(con, i, find, find.Length))
                    return i;
            }
            return -1;
        }
        public static void byte_upblankcopy(byte[] con, int begin, int end, byte[] dest)
        {
            Array.Copy(con, begin, dest, 0, end - begin);
        }
        //b出现的次数
        public static int bytes_findnum(byte[] con, byte b)
        {
            int num = 0;
            foreach (byte c in con)
            {
                if (c == b)
                    num++;
            }
            return num;
        }
        //第n个b的位置，n从1数起
        public static int bytes_findbyte(byte[] con, byte b, int n)
        {
            for (int i = 0; i < con.Length; i++)
            {
                if (con[i] == b)
                {
                    n--;
                    if (n == 0)
                        return i;
                }
            }
            return -1;
        }
        //英文字母或者数字
        public static bool byte_if_char(byte b)
        {
            return (b >= '0' && b <= '9') || (b >= 'a' && b <= 'z') || (b >= 'A' && b <= 'Z');
        }
        public static byte[] bytes_repalce(byte[] con, byte[] find, byte[] replace)
        {
            if (con == null)
                return null;
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            int i = 0;
            while (i < con.Length)
            {
                if (find.Length > 0 && byte_cmp(con, i, find, find.Length))
                {
                    ms.Write(replace, 0, replace.Length);
                    i += find.Length;
                }
                else
                {
                    ms.WriteByte(con[i]);
                    i++;
                }
            }
            return ms.ToArray();
        }
    }
}
