using System;

namespace dalridor
{
    //编码判断
    public class belnelix_encode
    {
        //前len个字节是合法的UTF-8返回1，否则0
        public static int IsUTF8(byte[] con, int len)
        {
            int i = 0;
            while (i < len)
            {
                byte b = con[i];
                int follow;
                if (b < 0x80)
                    follow = 0;
                else if (b >= 0xC2 && b <= 0xDF)
                    follow = 1;
                else if (b >= 0xE0 && b <= 0xEF)
                    follow = 2;
                else if (b >= 0xF0 && b <= 0xF4)
                    follow = 3;
                else
                    return 0;
                if (i + follow >= len)
                    return 0;
                for (int j = 1; j <= follow; j++)
                {
                    if ((con[i + j] & 0xC0) != 0x80)
                        return 0;
                }
                i += follow + 1;
            }
            return 1;
        }
        //含有汉字
        public static bool IsChineseLetter(string s)
        {
            if (s == null)
                return false;
            foreach (char c in s)
            {
                if (c >= 0x4E00 && c <= 0x9FA5)
                    return true;
            }
            return false;
        }
    }
}
