/*
 * Records glyph pixels in a 32 by 32 grid with a running bounding box, and builds a table of
 * set-bit counts for every byte value.
 */
using System;

namespace orc_getchars
{
    public class charstore
    {
        /// <summary>
        /// Row-major, one byte per pixel at index x + y*32; 1 means black.
        /// </summary>
        public byte[] lattice = new byte[32 * 32];
        /// <summary>
        /// Minimums start at 32 and maximums at 0, so the first black pixel sets both sides of the
        /// box.
        /// </summary>
        public int minweight = 32; public int maxweight = 0; public int minheight = 32; public int maxheight = 0;
        //改成黑色
        public void change_black(int x,int y)
        {
            // Points outside 0..31 are ignored, not wrapped.
            if (x < 0 || x >= 32)
                return;
            if (y < 0 || y >= 32)
                return;
            lattice[x + y * 32] = 1;
            if (x > maxweight)
                maxweight = x;
            if (x < minweight)
                minweight = x;
            if (y > maxheight)
                maxheight = y;
            if (y < minheight)
                minheight = y;
        }
        public void clear()
        {
            // Resets bounds and pixels together; reusing the grid without it mixes glyphs.
            minweight = 32; maxweight = 0; minheight = 32; maxheight = 0;
            Array.Clear(lattice, 0, 1024);
        }

    }
    public class pointnumindex
    {
        public byte[] charlist = new byte[256];
        public pointnumindex()
        {
            charlist = new byte[256];
            Array.Clear(charlist, 0, 256);
            byte ct;
            byte[] pointpos = new byte[]{0x01,0x02,0x04,0x08,0x10,0x20,0x40,0x80} ;
            byte i =0;
            // charlist[b] is the number of set bits in b, e.g. 0x0B gives 3; the loop ends when i
            // reaches 0xff, so entry 255 is set after it.
            do
            {
                ct = 0;
                for (int j = 0; j < 8;j++ )
                {
                    if ((i & pointpos[j]) != 0)
                        ct++;
                    
                }
                charlist[i] = ct;
                i++;
            } while (i != 0xff);
            charlist[255] = 8;
        }
    }
}
