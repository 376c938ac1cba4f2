using System;
using System.Text;

namespace orc_getchars
{
    //一个字的32x32点阵，每行4个字节，一位一个点
    public class char_lattice
    {
        public byte[] lattice = new byte[128];
        public singlecharposition parentsingle = null;
        public int ifchange = 0;   //已经有字之后被改过几次
        char word = '\0';
        int weight = 0;
        int height = 0;

        //把store里的黑点移到左上角放进点阵
        public void putter(charstore store)
        {
            Array.Clear(lattice, 0, 128);
            weight = 0;
            height = 0;
            if (store.maxweight < store.minweight || store.maxheight < store.minheight)
                return;
            for (int y = store.minheight; y <= store.maxheight; y++)
            {
                for (int x = store.minweight; x <= store.maxweight; x++)
                {
                    if (store.lattice[x + y * 32] != 0)
                    {
                        int w = x - store.minweight;
                        int h = y - store.minheight;
                        lattice[h * 4 + w / 8] |= (byte)(0x80 >> (w % 8));
                    }
                }
            }
            weight = store.maxweight - store.minweight + 1;
            height = store.maxheight - store.minheight + 1;
        }
        public void clear()
        {
            Array.Clear(lattice, 0, 128);
            weight = 0;
            height = 0;
            word = '\0';
            parentsingle = null;
        }
        public char showchar()
        {
            return word;
        }
        public void changechar(char c)
        {
            if (word != '\0' && word != c)
                ifchange++;
            word = c;
        }
        public int show_weight()
        {
            return weight;
        }
        public int show_height()
        {
            return height;
        }

        #region 存储相关
        public byte[] madetobyte()
        {
            dalridor.belnelix_classsave_function save = new dalridor.belnelix_classsave_function();
            save.addsingle("lattice", lattice);
            save.addsingle("word", BitConverter.GetBytes(word));
            save.addsingle("ifchange", BitConverter.GetBytes(ifchange));
            return save.makebyte();
        }
        //store用来从点阵算出宽和高
        public bool init(byte[] con, charstore store)
        {
            dalridor.belnelix_classsave_function save = new dalridor.belnelix_classsave_function();
            save.initfrombyte(con);
            int pos = save.find("lattice", 0);
            if (pos == -1 || save.savelist[pos].con.Length != 128)
                return false;
            store.clear();
            for (int y = 0; y < 32; y++)
            {
                for (int x = 0; x < 32; x++)
                {
                    if ((save.savelist[pos].con[y * 4 + x / 8] & (0x80 >> (x % 8))) != 0)
                        store.change_black(x, y);
                }
            }
            putter(store);
            word = '\0';
            pos = save.find("word", 0);
            if (pos != -1)
                word = BitConverter.ToChar(save.savelist[pos].con, 0);
            pos = save.find("ifchange", 0);
            if (pos != -1)
                ifchange = BitConverter.ToInt32(save.savelist[pos].con, 0);
            return true;
        }
        #endregion

        //一行32个点
        uint getrow(int h)
        {
            if (h < 0 || h >= 32)
                return 0;
            return (uint)((lattice[h * 4] << 24) | (lattice[h * 4 + 1] << 16) | (lattice[h * 4 + 2] << 8) | lattice[h * 4 + 3]);
        }
        static int pointnum(uint row, pointnumindex numindex)
        {
            return numindex.charlist[row >> 24] + numindex.charlist[(row >> 16) & 0xff]
                + numindex.charlist[(row >> 8) & 0xff] + numindex.charlist[row & 0xff];
        }
        //other向右移dx、向下移dy之后，两个都有的点除以任一个有的点
        double similarityshift(char_lattice other, int dx, int dy, ref int similarnum, pointnumindex numindex)
        {
            similarnum++;
            int both = 0;
            int either = 0;
            for (int h = 0; h < 32; h++)
            {
                uint a = getrow(h);
                uint b = other.getrow(h - dy);
                if (dx > 0)
                    b = b >> dx;
                else if (dx < 0)
                    b = b << -dx;
                both += pointnum(a & b, numindex);
                either += pointnum(a | b, numindex);
            }
            if (either == 0)
                return 0;
            return (double)both / either;
        }
        public double similarityface(char_lattice other, ref int similarnum, pointnumindex numindex)
        {
            return similarityshift(other, 0, 0, ref similarnum, numindex);
        }
        //错开一个点比较：右、下、右下
        public double similaritymalposition(char_lattice other, ref int similarnum, pointnumindex numindex)
        {
            double best = similarityshift(other, 1, 0, ref similarnum, numindex);
            best = Math.Max(best, similarityshift(other, 0, 1, ref similarnum, numindex));
            return Math.Max(best, similarityshift(other, 1, 1, ref similarnum, numindex));
        }
        //反方向错开：左、上、左上
        public double similarity_oppositionmalposition(char_lattice other, ref int similarnum, pointnumindex numindex)
        {
            double best = similarityshift(other, -1, 0, ref similarnum, numindex);
            best = Math.Max(best, similarityshift(other, 0, -1, ref similarnum, numindex));
            return Math.Max(best, similarityshift(other, -1, -1, ref similarnum, numindex));
        }
    }
}
