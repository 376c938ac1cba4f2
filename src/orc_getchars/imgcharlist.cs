/*
 * Splits a thresholded grayscale page into text rows and character boxes, labels the boxes against
 * a char_lattice_list, drops rows and phrases matched by keyword lists, and renders an annotated
 * preview. Pixels are one byte each in row-major order. Ink is 0 or 1 and background is 255;
 * marker values written during processing sit above 2, so the ink tests (at most 1 or 2) skip
 * them. loadimg thresholds a bitmap and passes it to addimg, which keeps a working buffer
 * lattice_str and a copy soucepic. comminute fills charslistfromimg by alternating
 * getnewrowfromimg and getcharfromrow, which share a row and column cursor; findchar then labels
 * the boxes.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace orc_getchars
{    
   

    /// <summary>
    /// Pixel positions are addressed as y * img_weight + x, so img_weight is the row stride of
    /// lattice_str, soucepic and lattice_show alike; changing the width means rebuilding all three
    /// through addimg.
    /// </summary>
    public class imgcharlist
    {
        //图片字节数组
        private byte[] lattice_str;  
        /// <summary>
        /// Copy of the image as handed to addimg. Segmentation does not write to it, so the crop
        /// methods and madeshowimg_publish read unmarked pixels from here.
        /// </summary>
        private byte[] soucepic;    //原始图片
        /// <summary>
        /// Preview buffer built by the madeshowimg methods: show_length rows of img_weight bytes,
        /// made of the source rows with 24 extra rows inserted under each visible text row.
        /// </summary>
        private byte[] lattice_show;//拼好的图片
        /// <summary>
        /// Height of lattice_show: img_length plus 24 per visible row. delup and deldown use it as
        /// the upper bound for preview coordinates, so it must come from the last preview build.
        /// </summary>
        public int show_length;        
        //图片长度--总高度
        private int img_length;
        //图片宽度--总宽度
        private int img_weight;
        /// <summary>
        /// Passed by reference into the char_lattice_list matching calls; addimg and findchar reset
        /// it to zero before use.
        /// </summary>
        public int similarnum;
        /// <summary>
        /// Box count. comminute adds one per stored box, findchar subtracts the boxes of each row
        /// it drops, and addimg zeroes it; comminute does not reset it by itself.
        /// </summary>
        private int charnum;
        /// <summary>
        /// Vertical offset at which show_img and show_img1 draw the finished bitmap onto the target
        /// Graphics.
        /// </summary>
        public int imgshowbenheight;

        /// <summary>
        /// False means the next getnewrowfromimg call scans from the top. True means a band is
        /// current; getcharfromrow refuses to run while it is false.
        /// </summary>
        private bool row_orientation;
        /// <summary>
        /// The current band as inclusive pixel rows, plus the column where the next getcharfromrow
        /// scan starts; getcharfromrow moves beg_weight past each box it returns.
        /// </summary>
        private int beg_height, end_height, beg_weight;
        /// <summary>
        /// Leftmost inked column of the whole image, set by comminute before the row loop.
        /// getnewrowfromimg skips bands whose first inked column lies more than 300 columns to the
        /// right of it.
        /// </summary>
        private int bencol;
        private object ocrlock = new object();


        public int linesnum = 0;
        public int totallines = 0;
        /// <summary>
        /// Supplies the sizes used when a crop triggers re-segmentation: maxwidth, maxheight and
        /// dealwithlongline are read from it. A null value falls back to 32, 32 and no line
        /// removal.
        /// </summary>
        public char_lattice_list defaultword = null;

        /// <summary>
        /// Set by findchar; show_img draws the crosshair at the given point only while this is
        /// still false.
        /// </summary>
        private bool havegetchar = false;

        /// <summary>
        /// Segmentation result: one rowcharslist per text row, each holding singlecharposition
        /// boxes in left-to-right order.
        /// </summary>
        public charslist charslistfromimg;
        //单个字符----它的注意在于对单个字符并没有进行良好的划分，因此一行需要从新进行划分
        public char_lattice char_single;

        /// <summary>
        /// Leaves lattice_str and soucepic null and the sizes at zero. Until addimg or init
        /// supplies an image, comminute returns 0 and show_img stops after clearing.
        /// </summary>
        public imgcharlist()
        {
            lattice_str = null;//
            img_length = 0;//
            img_weight = 0;//

            char_single = new char_lattice();//
            charslistfromimg = new charslist();//

            charnum = 0;//
            imgshowbenheight = 0;
        }

        //拼出显示用的图片，每一行下面留出24行的空白
        private void madeshowimg()
        {
            // Counts the visible rows first (not deleted, with boxes) because the preview size
            // depends on them. It then copies lattice_str band by band, ending each copy at the
            // row's bottom line and following it with one row of 128 and 23 rows of 255. Example:
            // height 100 with rows ending at 30 and 60 gives show_length 148: source rows 0-30, 24
            // spacer rows, rows 31-60, 24 spacer rows, then rows 61-99.
            int benrow = 0;
            int rownum = 0;
            int index = 0;
            foreach (rowcharslist rows in charslistfromimg.chars)
            {
                if (rows.delrow) continue;
                if (rows.rowchars.Count == 0) continue;
                rownum++;
            }
            show_length = img_length + rownum * 24;
            lattice_show = new byte[img_length * img_weight + rownum * 24 * img_weight];
            foreach (rowcharslist rows in charslistfromimg.chars)
            {
                if (rows.delrow) continue;
                if (rows.rowchars.Count == 0) continue;
                // Every box in a row carries the band's beg_height and end_height, because
                // getcharfromrow returns the band bounds for each box, so the first box gives the
                // row's bottom line.
                int rowend = rows.rowchars[0].end_height;
                Array.Copy(lattice_str, benrow * img_weight, lattice_show, index, (rowend - benrow + 1) * img_weight);
                index += (rowend - benrow + 1) * img_weight;
                for (int i = index; i < index + 24 * img_weight; ++i)
                {
                    if (i < index + img_weight)
                        lattice_show[i] = 128;
                    else
                        lattice_show[i] = 255;
                }
                index += 24 * img_weight;
                benrow = rowend + 1;
            }
            // Copies the source rows left below the last text row; benrow is the first row after
            // that row's bottom line.
            if (img_length > benrow + 1)
            {
                Array.Copy(lattice_str, benrow * img_weight, lattice_show, index, (img_length - benrow) * img_weight);
            }
        }

        //拼出显示用的图片，并且按照相似度给每个字符着色
        public void madeshowimg_publish(double warningnum, int selectrow)
        {
            // Builds the same layout as madeshowimg, but from soucepic so the segmentation marks
            // stay hidden, and paints each box with a fill by similarity and an outline of value
            // 81. selectrow counts visible rows from 0 and drops by one per row, so only the row
            // where it reaches 0 is shaded; a negative value shades none.
            int benrow = 0;
            int rownum = 0;
            int index = 0;
            foreach (rowcharslist rows in charslistfromimg.chars)
            {
                if (rows.delrow) continue;
                if (rows.rowchars.Count == 0) continue;
                rownum++;
            }
            show_length = img_length + rownum * 24;
            lattice_show = new byte[img_length * img_weight + rownum * 24 * img_weight];
            foreach (rowcharslist rows in charslistfromimg.chars)
            {
                if (rows.delrow) continue;
                if (rows.rowchars.Count == 0) continue;
                int rowend = rows.rowchars[0].end_height;
                Array.Copy(soucepic, benrow * img_weight, lattice_show, index, (rowend - benrow + 1) * img_weight);
                // Copies from the previous bottom line through this row's bottom, then moves index
                // only to the band's top row, so the box loops below can address band pixels as
                // index + h * img_weight + column.
                index += (rows.rowchars[0].beg_height - benrow) * img_weight;
                //选中的行
                if (selectrow == 0)
                {
                    // Height is end minus begin without the extra row, so the band's bottom line
                    // stays unshaded. Shading changes only background pixels (255) to 8 and leaves
                    // ink as it is.
                    int rowsize = (rows.rowchars[0].end_height - rows.rowchars[0].beg_height) * img_weight;
                    for (int i = index; i < index + rowsize; ++i)
                    {
                        if (lattice_show[i] == 255)
                        {
                            lattice_show[i] = 8;
                        }
                    }
                }
                selectrow--;
                foreach (singlecharposition single in rows.rowchars)
                {
                    // Maps similar_scale to a fill: -1 leaves the box unpainted, 0 gives 220,
                    // values under warningnum give 238 and the rest give 250. With warningnum 0.8,
                    // a box at 0.75 gets 238 and one at 0.9 gets 250.
                    int colortype = 0;
                    if (single.similar_scale == -1)
                        colortype = 0;
                    else if (single.similar_scale == 0)
                        colortype = 1;
                    else if (single.similar_scale < warningnum)
                        colortype = 2;
                    else if (single.similar_scale >= warningnum)
                        colortype = 3;
                    // The loops start one pixel inside the top, left and right edges, so the
                    // outline drawn afterwards is not overwritten. Example: a box with beg_height
                    // 10, end_height 30 and columns 5 to 20 fills h 1 to 19 and columns 6 to 19
                    // relative to index.
                    for (int h = 1; h < single.end_height - single.beg_height; ++h)
                    {
                        for (int w = index + single.ben_char_w + 1; w < index + single.end_char_w; ++w)
                        {
                            int point = w + h * img_weight;
                            // For boxes marked notuse, ink pixels (anything other than 255 or the
                            // selection shade 8) become 224. For kept boxes, the background gets
                            // the fill value instead, so the two cases touch opposite pixel sets.
                            if (single.notuse)
                            {
                                if (lattice_show[point] != 255 && lattice_show[point] != 8)
                                {
                                    lattice_show[point] = 224;
                                }
                            }
                            else
                            {
                                if (lattice_show[point] == 255 || lattice_show[point] == 8)
                                {
                                    switch (colortype)
                                    {
                                        case 0:
                                            break;
                                        case 1:
                                            lattice_show[point] = 220;
                                            break;
                                        case 2:
                                            lattice_show[point] = 238;
                                            break;
                                        case 3:
                                            lattice_show[point] = 250;
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    // The top edge is drawn at index, the band's top row, from ben_char_w through
                    // end_char_w inclusive; the side edges run from the top row to the bottom row
                    // of the band.
                    if (!single.notuse)
                    {
                        //画出字符的上边和左右边
                        for (int w = index + single.ben_char_w; w <= index + single.end_char_w; ++w)
                        {
                            lattice_show[w] = 81;
                        }
                        for (int h = 0; h <= single.end_height - single.beg_height; ++h)
                        {
                            lattice_show[index + h * img_weight + single.ben_char_w] = 81;
                            lattice_show[index + h * img_weight + single.end_char_w] = 81;
                        }
                    }
                }
                // Moves index to the band's bottom line, where a second pass over the row draws
                // the bottom edges.
                index += (rowend - rows.rowchars[0].beg_height) * img_weight;
                //画出字符的下边
                foreach (singlecharposition single in rows.rowchars)
                {
                    if (single.notuse) continue;
                    for (int w = index + single.ben_char_w; w <= index + single.end_char_w; ++w)
                    {
                        lattice_show[w] = 81;
                    }
                }
                // Steps past the bottom line, then writes 24 background rows; unlike madeshowimg,
                // this spacer has no 128 line.
                index += img_weight;
                for (int i = index; i < index + 24 * img_weight; ++i)
                {
                    lattice_show[i] = 255;
                }
                index += 24 * img_weight;
                benrow = rowend + 1;
            }
            // Copies the source rows below the last band into the tail of the preview.
            if (img_length > benrow + 1)
            {
                Array.Copy(soucepic, benrow * img_weight, lattice_show, index, (img_length - benrow) * img_weight);
            }
        }

        /// <summary>
        /// Returns the source height, not show_length, so the 24-row spacers are not included.
        /// </summary>
        public int show_img_length()
        {
            return img_length;
        }

        //把内容转成字节数组保存
        public byte[] madetobyte()
        {
            // Serializes named entries into a belnelix_classsave_function container. Integers go
            // through BitConverter in the machine's byte order, and lattice_str is stored with
            // every marker it carries; the entry names must match the ones init looks up.
            dalridor.belnelix_classsave_function save = new dalridor.belnelix_classsave_function();
            save.addsingle("lattice_str", lattice_str);
            save.addsingle("soucepic", soucepic);
            save.addsingle("img_length", BitConverter.GetBytes(img_length));
            save.addsingle("img_weight", BitConverter.GetBytes(img_weight));
            save.addsingle("similarnum", BitConverter.GetBytes(similarnum));
            save.addsingle("charnum", BitConverter.GetBytes(charnum));
            // The row and box list serializes itself; init hands this entry back to
            // charslistfromimg.init.
            save.addsingle("charslistfromimg", charslistfromimg.madetobyte());
            return save.makebyte();
        }

        //从字节数组中读出内容
        public bool init(byte[] con)
        {
            // Reads each named entry on its own. A missing lattice_str, size, count or row list
            // sets the result to false, but reading continues, so a false return can still leave
            // some fields loaded. soucepic is optional and keeps its previous value when absent.
            bool result = true;
            dalridor.belnelix_classsave_function save = new dalridor.belnelix_classsave_function();
            save.initfrombyte(con);
            int index = save.find("lattice_str", 0);
            if (index == -1)
            {
                result = false;
            }
            else
            {
                // The entry bytes are copied into a fresh array, so later marks written into
                // lattice_str leave the container's data as it was.
                lattice_str = new byte[save.savelist[index].con.Length];
                Array.Copy(save.savelist[index].con, lattice_str, save.savelist[index].con.Length);
            }
            index = save.find("soucepic", 0);
            if (index != -1)
            {
                soucepic = new byte[save.savelist[index].con.Length];
                Array.Copy(save.savelist[index].con, soucepic, save.savelist[index].con.Length);
            }
            index = save.find("img_length", 0);
            if (index == -1)
                result = false;
            else
                img_length = BitConverter.ToInt32(save.savelist[index].con, 0);
            index = save.find("img_weight", 0);
            if (index == -1)
                result = false;
            else
                img_weight = BitConverter.ToInt32(save.savelist[index].con, 0);
            index = save.find("similarnum", 0);
            if (index == -1)
                result = false;
            else
                similarnum = BitConverter.ToInt32(save.savelist[index].con, 0);
            index = save.find("charnum", 0);
            if (index == -1)
                result = false;
            else
                charnum = BitConverter.ToInt32(save.savelist[index].con, 0);
            // The display offset is not stored, so a reload draws from the top; lattice_show and
            // show_length are rebuilt by the next show_img.
            imgshowbenheight = 0;
            index = save.find("charslistfromimg", 0);
            if (index == -1)
                result = false;
            else
                charslistfromimg.init(save.savelist[index].con);
            return result;
        }

        public bool loadfromfile(string filename)
        {
            byte[] content = dalridor.belnelix_classsave_function.loadtofile(filename);
            // A null result from the container loader returns false without touching the current
            // state.
            if (content == null) return false;
            return init(content);
        }

        public bool savetofile(string filename)
        {
            return dalridor.belnelix_classsave_function.savetofile(filename, madetobyte());
        }

        public int showimgcontaincharnum()
        {
            return charnum;
        }

        //把图片加到字符集合里面，注意，这个操作必须在初始化函数调用之前，否则集合内其他元素再调用会清空
        public void addimg(byte[] content, int w, int h)
        {
            // lattice_str keeps a reference to the caller's array, so segmentation marks also
            // appear in that array; soucepic is a separate copy. The cursor, the counts and the
            // row list are reset so comminute starts from a clean state.
            lattice_str = content;   
            soucepic = new byte[content.Length];
            Array.Copy(content, soucepic, content.Length);
            img_weight = w;
            img_length = h;
            row_orientation = false;
            beg_height = 0;
            end_height = 0;
            beg_weight = 0;
            charnum = 0;
            imgshowbenheight = 0;
            similarnum = 0;
            charslistfromimg.chars.Clear();
        }
        //剪切图片
        public void delup(int y)
        {
              // y is a preview coordinate. The loop counts visible rows whose band bottom lies
              // above y once the earlier spacers are taken out, then subtracts 24 per counted row
              // to get the source row. Example: rows ending at 30 and 60, click at 70: the first
              // row ends above 70, giving a count of 1; the second ends at 60, which is at least
              // 70 - 24 = 46, so y becomes 46.
              if (y < 0 || y >= show_length) return;
              int benheigt = 0;
              foreach (rowcharslist row in this.charslistfromimg.chars)
              {
                  if (row.delrow) continue;
                  if (row.rowchars.Count == 0)
                  {
                      continue;
                  }
                  if (row.rowchars[0].end_height >= y - benheigt * 24) break;
                  benheigt++;
              }
              y -= benheigt * 24;
              if (y < 0 || y >= img_length) return;
              // Keeps the rows strictly below y: img_length - y - 1 rows copied from soucepic
              // starting at row y + 1. The smaller image is then re-segmented with the defaultword
              // sizes, and addimg clears earlier recognition results.
              byte[] array=new byte[img_weight*(img_length-y-1)];
              Array.Copy(this.soucepic, img_weight * (y + 1), array, 0, this.soucepic.Length - img_weight * (y + 1));
              this.addimg(array, img_weight, img_length - y - 1);
              if(defaultword==null)
                  this.comminute(32,32,false,0);
              else
                  this.comminute(defaultword.maxwidth, defaultword.maxheight, false,defaultword.dealwithlongline);
        }
        public void deldown(int y)
        {
            // Works like delup, but treats the 24 spacer rows after a row as part of that row,
            // then keeps source rows 0 to y - 1. Example: rows ending at 30 and 60, click at 60:
            // the first row reaches 54, which is below 60, giving a count of 1; the second reaches
            // 84, which is at least 36, so 36 source rows are kept.
            if (y <= 0 || y >= show_length) return;
            int benheigt = 0;
            foreach (rowcharslist row in this.charslistfromimg.chars)
            {
                if (row.delrow) continue;
                if (row.rowchars.Count == 0)
                {
                    continue;
                }
                if (row.rowchars[0].end_height + 24 >= y - benheigt * 24) break;
                benheigt++;
            }
            y -= benheigt * 24;
            if (y <= 0 || y >= img_length) return;
            byte[] array = new byte[img_weight*y];
            Array.Copy(this.soucepic, 0, array, 0, img_weight * y);
            this.addimg(array, img_weight,y);
            if (defaultword == null)
                this.comminute(32, 32, false, 0);
            else
                this.comminute(defaultword.maxwidth, defaultword.maxheight, false,defaultword.dealwithlongline);
        }
        public void delleft(int x)
        {
            // Drops the x leftmost columns and re-segments. Each row is copied separately because
            // the new row stride is img_weight - x. With width 100 and x of 10, row i reads 90
            // bytes from i * 100 + 10 and writes them at i * 90.
            if (x <= 0 || x >= img_weight) return;
            byte[] array = new byte[img_length * (img_weight - x)];
            for (int i = 0; i < img_length; ++i)
            {
                Array.Copy(this.soucepic, i * this.img_weight+x, array, i * (this.img_weight - x),this.img_weight-x);
            }
            this.addimg(array, img_weight-x,img_length);
            if (defaultword == null)
                this.comminute(32, 32, false, 0);
            else
                this.comminute(defaultword.maxwidth, defaultword.maxheight, false,defaultword.dealwithlongline);
        }
        public void delright(int x)
        {
            // Keeps the x leftmost columns and re-segments. x must lie strictly between 0 and the
            // width, so at least one column is cut.
            if (x <= 0 || x >= img_weight) return;
            byte[] array = new byte[img_length * x];
            for (int i = 0; i < img_length; ++i)
            {
                Array.Copy(this.soucepic, i * this.img_weight, array, i * x, x);
            }
            this.addimg(array,x,img_length);
            if (defaultword == null)
                this.comminute(32, 32, false, 0);
            else
                this.comminute(defaultword.maxwidth, defaultword.maxheight, false,defaultword.dealwithlongline);
        }
        //是否是数字或者字符
        public bool ifletterornum(char c)
        {
            // Accepts ASCII letters and digits only; show_img uses the result to pick the smaller
            // font.
            if (c >= 'a' && c <= 'z') return true;
            if (c >= 'A' && c <= 'Z') return true;
            if (c >= '0' && c <= '9') return true;
            return false;
        }
        //输出图片

        public void show_img(System.Drawing.Graphics g, int wordsize,double warningnum,int selectrow,int x,int y)
        {
            // Clears the target first, so an empty image still gives a white surface. A zero
            // wordsize becomes 15, and one point is taken off before use, so the default gives
            // fonts of 14 and 12.
            g.Clear(System.Drawing.Color.White);
            if (img_weight == 0 || img_length == 0) return;
            if (wordsize == 0) wordsize = 15;
            wordsize--;
            //把图片内容弄好,避免在最后空,允许点编辑，所以有几个判断
            madeshowimg_publish(warningnum,selectrow);
            //划黑线
            if (havegetchar==false)
            {
                // Draws the crosshair through (x, y) in preview coordinates with value 9, only
                // before findchar has run; a coordinate out of range skips its line.
                if (y >= 0 && y < show_length)
                {
                    for (int i = y * img_weight; i < (y+1) * img_weight; ++i)
                    {
                        lattice_show[i] = 9;
                    }
                }
                if (x >= 0 && x < img_weight)
                {
                    for (int i = 0; i < show_length; ++i)
                    {
                        lattice_show[i * img_weight + x]=9;
                    }
                }
            }
            //构造图像
            System.Drawing.Bitmap img = new System.Drawing.Bitmap(img_weight,
                show_length, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            //为了设置图片的颜色表
            System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(0, 0,
                img_weight, show_length);
            System.Drawing.Imaging.BitmapData bitmapData = img.LockBits(rectangle,
                System.Drawing.Imaging.ImageLockMode.ReadWrite,
                System.Drawing.Imaging.PixelFormat.Format8bppIndexed);

            IntPtr ptr = bitmapData.Scan0;

            // Bitmap rows are Stride bytes apart, which can be more than the width, so each
            // preview row is copied to its own stride offset and the padding stays zero.
            byte[] array = new byte[bitmapData.Stride * show_length];
            Array.Clear(array, 0, bitmapData.Stride * show_length);
            for (int i = 0; i < show_length; ++i)
            {
                Array.Copy(lattice_show, i * img_weight, array, i * bitmapData.Stride, img_weight);
            }
            System.Runtime.InteropServices.Marshal.Copy(array, 0, ptr, array.Length);
            img.UnlockBits(bitmapData);
            try
            {
                // Text is drawn on a copy because System.Drawing cannot create a Graphics object
                // from an indexed-format bitmap; the copy constructor produces a non-indexed
                // image.
                System.Drawing.Bitmap img2 = new System.Drawing.Bitmap(img);
                int rownum = 0;

                System.Drawing.Graphics gs = System.Drawing.Graphics.FromImage(img2);

                System.Drawing.Font blackfont = new System.Drawing.Font("楷体", wordsize);
                System.Drawing.Font blackfont1 = new System.Drawing.Font("楷体", wordsize-2);
                System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);

                // rownum adds 24 per row passed, so each label lands one pixel below its band
                // bottom, inside that row's spacer, shifted 5 pixels left of the box. The loop
                // stops at the first non-deleted row that has no boxes.
                foreach (rowcharslist rows in charslistfromimg.chars)
                {
                    if (rows.delrow) continue;
                    if (rows.rowchars.Count == 0) break;
                    foreach (singlecharposition poist in rows.rowchars)
                    {
                        if (poist.notuse) continue;
                        string s =poist.findchar;
                        if (s != "")
                        {
                            try
                            {
                                if(ifletterornum(s[0]))
                                {
                                    System.Drawing.PointF p = new System.Drawing.PointF(
                                        poist.ben_char_w - 5, poist.end_height + rownum * 24 + 1);
                                    gs.DrawString(s, blackfont1, brush, p);
                                }
                                else
                                {
                                    System.Drawing.PointF p = new System.Drawing.PointF(
                                        poist.ben_char_w - 5, poist.end_height + rownum * 24 + 1);
                                    gs.DrawString(s, blackfont, brush, p);
                                }
                            }
                            catch
                            {
                                System.Drawing.PointF p = new System.Drawing.PointF(
                                    poist.ben_char_w - 5, poist.end_height + rownum * 24 + 1);
                                gs.DrawString(s, blackfont, brush, p);
                            }
                        }
                    }
                    rownum++;
                }
                g.DrawImage(img2, 0, imgshowbenheight);
                gs.Dispose();
                blackfont.Dispose();
                blackfont1.Dispose();
                brush.Dispose();
                img2.Dispose();
            }
            catch
            {
            }
            // The indexed bitmap is released whether or not drawing succeeded, since exceptions
            // inside the block are swallowed.
            img.Dispose();
        }
        
        public void show_img1(System.Drawing.Graphics g, int wordsize)
        {
            g.Clear(System.Drawing.Color.White);
            int rownum = 20;
            System.Drawing.Bitmap img = new System.Drawing.Bitmap(200,
                 256*rownum, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            //为了设置图片的颜色表
            System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(0, 0,
                200,256*rownum);
            System.Drawing.Imaging.BitmapData bitmapData = img.LockBits(rectangle,
                System.Drawing.Imaging.ImageLockMode.ReadWrite,
                System.Drawing.Imaging.PixelFormat.Format8bppIndexed);

            IntPtr ptr = bitmapData.Scan0;

            byte[] array = new byte[bitmapData.Stride * 256 * rownum];
            Array.Clear(array, 0, bitmapData.Stride * 256 * rownum);
            for (int i = 0; i < 256 * rownum; ++i)
            {
                byte[] temparray=new byte[200];
                for (int j = 0; j < 20; ++j)
                {
                    temparray[j] = 255;
                }
                for (int j = 20; j < 200; ++j)
                {
                    temparray[j] = (byte)(i / rownum);
                }
                Array.Copy(temparray, 0, array, i * bitmapData.Stride, 200);
            }
            System.Runtime.InteropServices.Marshal.Copy(array, 0, ptr, array.Length);
            img.UnlockBits(bitmapData);
            try
            {
                System.Drawing.Bitmap img2 = new System.Drawing.Bitmap(img);
                System.Drawing.Graphics gs = System.Drawing.Graphics.FromImage(img2);

                System.Drawing.Font blackfont = new System.Drawing.Font("楷体", wordsize);
                System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
                for (int i = 0; i < 256; ++i)
                {
                    System.Drawing.PointF p = new System.Drawing.PointF(
                               0, i*rownum);
                    gs.DrawString(i.ToString(), blackfont, brush,p);
                }
                g.DrawImage(img2, 0, imgshowbenheight);
                gs.Dispose();
                blackfont.Dispose();
                brush.Dispose();
                img2.Dispose();
            }
            catch
            {
            }
            img.Dispose();
        }

        //确定文本的平均高度
        public int averagecharlen(int maxcharheight)
        {
            // Estimates typical row height. It resets the cursor, walks the bands with
            // getnewrowfromimg in averaging mode (no tall-band re-split or column check), and
            // averages the heights between 1 and 31. Example: bands 20, 22 and 40 tall average to
            // 21, with the 40 left out; if no band qualifies, the result is 0.
            int sum = 0;
            int num = 0;
            row_orientation = false;
            beg_height = 0; end_height = 0; beg_weight = 0;
            while (true)
            {
                // minh is a quarter of the height limit, so bands of that height or less are
                // skipped as noise; with a limit of 32, that is 8.
                if (!getnewrowfromimg(maxcharheight / 4,0,true)) break;
                int  h=end_height-beg_height;
                if(h>0 && h<32)
                {
                    sum+=end_height-beg_height;
                    num++;
                }
            }
            if (num == 0) return 0;
            return sum / num;
        }
        //删除图片上跨行连着的长横线
        public void delqidianline(int x0, int y0)
        {
            try
            {
                // Acts only from a pixel of value 0; pixels of value 1 or marker values do not
                // start a line.
                if (lattice_str[y0 * img_weight + x0] != 0) return;
                int x = 0;
                int y = 0;
                int z = 0;
                int a = 0;
                //从这一点开始向右，统计当前行连续的黑点个数
                for (x = x0; x < img_weight; ++x)
                {
                    if (lattice_str[y0 * img_weight + x] == 0)
                    {
                        a++;
                    }
                    else
                    {
                        break;
                    }
                }
                // A run of 22 or more is left for delqidianrow. A shorter run is treated as part
                // of a line stepping one row up or down: the ink continuing on the neighbouring
                // row from the run's end column is counted, and both pieces are erased (192) when
                // their total passes 21. Example: 15 pixels from column 10 on row y0 plus 8 on row
                // y0 - 1 from column 25 total 23, so both pieces are erased.
                if (a < 22)
                {
                    y = 0;
                    //判断上一行接着有多少个黑点
                    if(y0>1)
                    {
                        for (z = x; z < img_weight; ++z)
                        {
                            if (lattice_str[(y0 - 1) * img_weight + z] == 0)
                            {
                                y++;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    //判断下一行接着有多少个黑点
                    int sum2 = 0;
                    if (y0 < img_length - 1)
                    {
                        for (z = x; z < img_weight; ++z)
                        {
                            if (lattice_str[(y0 + 1) * img_weight + z] == 0)
                            {
                                sum2++;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    // The upper continuation is tried first; the lower one is used only when the
                    // upper total does not pass 21.
                    if (y > 2 || sum2 > 2)
                    {
                        if (a + y > 21)
                        {
                            for (x = x0; x < img_weight; ++x)
                            {
                                if (lattice_str[y0 * img_weight + x] == 0)
                                {
                                    lattice_str[y0 * img_weight + x] = 192;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (y0 > 1)
                            {
                                for (z = x; z < img_weight; ++z)
                                {
                                    if (lattice_str[(y0 - 1) * img_weight + z] == 0)
                                    {
                                        lattice_str[(y0 - 1) * img_weight + z] = 192;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        else if (a + sum2 > 21)
                        {
                            for (x = x0; x < img_weight; ++x)
                            {
                                if (lattice_str[y0 * img_weight + x] == 0)
                                {
                                    lattice_str[y0 * img_weight + x] = 192;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (y0 < img_length - 1)
                            {
                                for (z = x; z < img_weight; ++z)
                                {
                                    if (lattice_str[(y0 + 1) * img_weight + z] == 0)
                                    {
                                        lattice_str[(y0 + 1) * img_weight + z] = 192;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            { }
        }
        //分割
        public int comminute(int maxcharweight, int maxcharheight,bool delnotuserow,int delline)
        {
            // Resets bencol first, so an early return leaves no stale column. Returns the number
            // of boxes stored by this call, or 0 when there is no image or no usable row height.
            bencol = 0;
            if (lattice_str == null) return 0;
            if (img_length == 0 || img_weight == 0) return 0;
            //剔除孤立的噪点
            for (int y = 0; y < img_length; ++y)
            {
                for (int x = 0; x < img_weight; ++x)
                {
                    // Visits every pixel in row order. With delline above 0, long thin lines
                    // starting at the pixel are erased before the noise test. A pixel of value 0
                    // with no neighbour at 1 or below becomes background; the test sees the buffer
                    // as already changed, so two touching specks both survive.
                    if (delline > 0)
                    {
                        delqidianline(x, y);
                    }
                    if (lattice_str[y * img_weight + x] == 0)
                    {
                        //为了避免噪点那个弄出来的黑点，要判断其周围字符不少才行
                        if (around(x, y) == 0) lattice_str[y * img_weight + x] = 255;
                    }
                }
            }

            // minh is three fifths of the average row height, so an average of 20 gives 12. Bands
            // of that height or less are skipped later, and bands over twice that height are
            // re-split.
            int minh=averagecharlen(maxcharheight);
            minh = minh * 3 / 5;
            if (minh == 0)
            {
                return 0;
            }
            bencol = getbencol();
            int charnumber = 0;
            // The cursor is reset and the list cleared after averagecharlen has moved the cursor.
            // The first inner getcharfromrow call then returns false at once, so the first pass
            // only fetches a band.
            row_orientation = false;
            beg_height = 0;
            end_height = 0;
            beg_weight = 0;
            charslistfromimg.clear();
            int w_b = 0, w_e = 0, h_b = 0, h_e = 0;
            bool cutapartperfect = true;
            rowcharslist rows=null;
            // Each pass stores the boxes of the current band into rows, then moves to the next
            // band. A row is appended to charslistfromimg only when the following band is found or
            // scanning ends, and only if it has boxes.
            while (true)
            {
                //分割每一个文本
                while (getcharfromrow(ref h_b, ref h_e, ref w_b, ref w_e, maxcharweight, ref cutapartperfect))
                {
                    bool ifparagraph_ben=false;
                    // These rules apply to the first box of a row. With delnotuserow, a row
                    // starting within 25 columns of the left edge is dropped when the previous row
                    // ended more than 180 columns short of the right edge and this band starts
                    // less than half of maxcharheight below it. A first box past column 40 marks a
                    // paragraph start.
                    if (rows.rowchars.Count == 0)
                    {
                        if (delnotuserow)
                        {
                            if (w_b < 25)
                            {
                                bool dronotusefilerline = false;
                                if (charslistfromimg.chars.Count == 0)
                                {
                                    dronotusefilerline = false;
                                }
                                else
                                {
                                    rowcharslist lastrows = charslistfromimg.chars[charslistfromimg.chars.Count - 1];
                                    singlecharposition poist = lastrows.rowchars[lastrows.rowchars.Count - 1];
                                    int rowwh = h_b - poist.end_height;
                                    // Example: width 600, a previous last box ending at column 300
                                    // with bottom 100, and this band starting at 110 with
                                    // maxcharheight 32. Since 300 > 180 and 10 < 16, the row is
                                    // dropped. The previous row has boxes because only non-empty
                                    // rows are appended.
                                    if (img_weight - poist.end_char_w > 180 && rowwh < maxcharheight / 2) dronotusefilerline = true;
                                }
                                //上一行没有写满又紧挨着，这一行不要
                                if (dronotusefilerline == true) break;
                            }
                            //段落开头有缩进
                            if (w_b > 40) ifparagraph_ben = true;
                        }
                        // A first box past half the width drops the row in either mode. Breaking
                        // out abandons the rest of the band: rows stays empty, so the next band
                        // reuses it and nothing is stored for this one.
                        if (w_b > img_weight / 2) //剔除广告字体
                        {
                            break;
                        }
                    }
                    char cw = ' ';
                    singlecharposition single = new singlecharposition(h_b, h_e, w_b, w_e,cw,cutapartperfect);
                    single.paragraph_ben = ifparagraph_ben;
                    // The null test covers the state before the first band, where getcharfromrow
                    // returns false because the cursor was reset.
                    if (rows != null)
                    {
                        rows.rowchars.Add(single);
                        charnum++;
                        charnumber++;
                    }
                }
                if (getnewrowfromimg(minh, 0,false) == true)
                {
                    //圈定选框的上边
                    int boder_line = beg_height - 1;
                    // Marks the pixel row above the band with 64 and the row below with 128 across
                    // the full width; both values exceed 2, so later ink tests ignore them. The
                    // row below lies inside the image because a band is closed only by a following
                    // row within the image.
                    if (boder_line >= 0)
                    {
                        for (int i = 0; i < img_weight; ++i)
                        {
                            lattice_str[boder_line * img_weight + i] = 64;
                        }
                    }
                    //圈定选框下边
                    boder_line = end_height + 1;
                    for (int i = 0; i < img_weight; ++i)
                    {
                        lattice_str[boder_line * img_weight + i] = 128;
                    }

                    // Erases horizontal runs longer than 21 pixels inside the new band before its
                    // boxes are cut, so those runs no longer count as ink when columns are
                    // scanned.
                    delqidianrow();
                    if (rows == null)
                    {
                        rows = new rowcharslist();
                    }
                    else if (rows.rowchars.Count > 0)
                    {
                        charslistfromimg.chars.Add(rows);
                        rows = new rowcharslist();
                    }
                }
                else
                {
                    // With no further band, the last row is stored if it has boxes, and the count
                    // for this call is returned.
                    if (rows != null && rows.rowchars.Count > 0)
                    {
                        charslistfromimg.chars.Add(rows);
                        rows = null;
                    }
                    return charnumber;
                }
            }
        }

        //从文本图像中得到将要分割的文本的上下位置,参数返回此文本分割占用的上下的象素行的值
        //如果没有象素了，返回false
        public bool getnewrowfromimg(int minh,int mincon,bool averagecharlen)
        {
            // Finds the next text band by horizontal projection, counting each pixel row's values
            // at or below 1. Scanning starts at the top when row_orientation is false and just
            // below the previous band otherwise. beg_weight is reset so getcharfromrow starts each
            // band at column 0.
            beg_weight = 0;
            if (lattice_str == null) return false;
            int index = 0;//象素位置
            int sumpoint;//这一行的象素个数
            // Smallest ink count of any row after the first in the band; it becomes the cut
            // threshold when a band is too tall.
            int maxpoint = 10000;//这一行文本里面象素最少的那一行的象素个数
            int benh=0;
            int lastend = 0;
            //从上边的顶端开始，或者从上一次分割出来的行的下边开始
            if (row_orientation == false)
            {
                index = 0;
                benh = 0;
                lastend = 0;
            }
            else
            {
                index = (end_height + 1) * img_weight;
                benh = end_height + 1;
                lastend = end_height;
            }
            row_orientation = false;
            beg_height = 0;
            end_height = 0;
            //找到有字的行，这一行和下一行的象素加起来要够多
            bool tmp = false;
            // A band starts at the first row with ink whose count plus the next row's count
            // exceeds 10, so a lone speck row is passed over. Stopping at img_length - 1 keeps
            // that next row inside the image. index advances through the rows without being
            // recomputed, so both loops stay aligned with benh.
            for (; benh < img_length - 1; ++benh)
            {
                sumpoint = 0;
                for (int j = 0; j < img_weight; ++j)
                {
                    if(lattice_str[index]<=1)
                    {
                        sumpoint++;
                    }
                    ++index;
                }
                if (sumpoint > 0)
                {
                    int sumpoint1 = 0;
                    for (int j = 0; j < img_weight; ++j)
                    {
                        if (lattice_str[index + j]<=1)
                        {
                            sumpoint1++;
                        }
                    }
                    if (sumpoint1 + sumpoint > 10)
                    {
                        tmp = true;
                        beg_height = benh;
                        break;
                    }
                }
            }
            if (tmp == false) return false;
            end_height = benh;
            benh++;
            tmp = false;
            // The band grows while rows have ink. It closes on an empty row, on a row with 2 or
            // fewer ink pixels once the band spans more than 22 rows, or on a row at or below
            // mincon; end_height is the last row that did not close it.
            for (; benh < img_length; ++benh)
            {
                sumpoint = 0;
                for (int j = 0; j < img_weight; ++j)
                {
                    if (lattice_str[index]<=1)
                    {
                        sumpoint++;
                    }
                    ++index;
                }
                //当统计这行象素为0时，结束，划分出一部分
                if (sumpoint == 0)
                {
                    tmp = true;
                    break;
                }
                //行已经很高，这一行象素又很少，说明是粘连的地方
                if (end_height - beg_height > 22 && sumpoint <= 2)
                {
                    tmp = true;
                    break;
                }
                if (sumpoint <= mincon)
                {
                    tmp = true;
                    break;
                }
                if (maxpoint > sumpoint)
                    maxpoint = sumpoint;
                end_height = benh;
            }
            // A band that runs into the image bottom without a closing row is not returned; the
            // cursor is reset and segmentation ends.
            if (tmp == false)
            {
                row_orientation = false;
                beg_height = 0;
                end_height = 0;
                return false;
            }
            // A band spanning more than 300 rows also ends scanning; the cursor is left as it is.
            if (end_height - beg_height > 300)//说明不合法
            {
                return false;
            }
            // Short bands are skipped by recursing from just below them. Example: with minh 12, a
            // band spanning 10 rows is passed over and scanning resumes at the following row.
            if (end_height - beg_height <= 2 || end_height - beg_height <= minh)
            {
                //太矮了，跳过这一行
                row_orientation = true;
                return getnewrowfromimg(minh, 0, averagecharlen);
            }
            // Outside averaging mode, a band over twice minh is re-scanned from the previous
            // band's bottom with mincon set to its sparsest row count, so it closes at the first
            // row that thin. Example: minh 12 and a 40-row band whose thinnest row has 3 ink
            // pixels: the re-scan stops at the first row with 3 or fewer.
            if (end_height - beg_height > minh * 2 && averagecharlen == false)
            {
                //太高了，在象素最少的那一行重新分割
                row_orientation = true;
                end_height = lastend;
                return getnewrowfromimg(minh, maxpoint, averagecharlen);
            }
            // getcolben gives -1 when the band has no inked column. Outside averaging mode, bands
            // whose first inked column is more than 300 columns right of bencol are skipped by
            // recursing past them.
            if ((getcolben() < 0 || getcolben() > bencol + 300) && averagecharlen == false)
            {
                row_orientation = true;
                return getnewrowfromimg(minh, 0, averagecharlen);
            }
            row_orientation = true;
            return row_orientation;
        }

        public int getcharpointnum(int h_b, int h_e, int w_b, int w_e)
        {
            // Counts pixels at or below 2 in the half-open area of rows h_b to h_e - 1 and columns
            // w_b to w_e - 1. Out-of-range starts clamp to 0 and out-of-range ends to the last
            // index, so a probe such as col + 1 to col + 6 near the right edge shrinks instead of
            // failing. An exception reports 1000, which callers read as not empty.
            int pointnum = 0;
            if (h_b < 0 || h_b >= img_length)
            {
                h_b = 0;
            }
            if (w_b < 0 || w_b >= img_weight)
            {
                w_b = 0;
            }
            if (h_e < 0 || h_e >= img_length)
            {
                h_e = img_length - 1;
            }
            if (w_e < 0 || w_e >= img_weight)
            {
                w_e = img_weight - 1;
            }
            try
            {
                for (int j = w_b; j < w_e; ++j)
                {
                    for (int i = h_b; i < h_e; ++i)
                    {
                        if (lattice_str[i * img_weight + j] <=2)
                        {
                            pointnum++;
                        }
                    }
                }
            }
            catch
            {
                pointnum = 1000;
            }
            return pointnum;
        }
        /// <summary>
        /// 得到文本的左右边界，w_b、w_e;没有找到字符的话，函数返回失败
        /// </summary>
        public bool getcharfromrow(ref int h_b, ref int h_e, ref int w_b, ref int w_e, int maxcharweight, ref bool cutapartperfect)
        {
            // Finds the next character box in the current band, starting at beg_weight. It returns
            // the box's inclusive bounds through the ref parameters and moves beg_weight past it.
            // There are three stages: pick a cut column from gap and shape rules, narrow boxes
            // wider than maxcharweight, then trim stray corner specks and empty edge columns.
            if (row_orientation == false) return false;
            bool finded = false;
            int charbegin = 0;      //字符开始的列
            int end_width = 0;      //字符最后一个有象素的列
            int sumclo = 0;         //字符的象素总数
            // up and down start inverted (up at the band bottom, down at the band top), so the
            // first ink pixel sets both; together they track the box's ink height.
            int up = end_height;    //字符的最上边
            int down = beg_height;  //字符的最下边
            int sumpoint = 0;
            int col = beg_weight;

            //首先，找到字符开始的那一列
            for (col = beg_weight; col < img_weight; col++)
            {
                // The first column with a pixel at or below 1 starts the box. If the band has none
                // left, the method returns false, which ends the row's box loop in comminute.
                sumpoint = 0;
                for (int j = beg_height; j <= end_height; j++)
                {
                    if (lattice_str[j * img_weight + col] <= 1)
                    {
                        sumpoint++;
                        if (j < up) //维护边界
                        {
                            up = j;
                        }
                        if (j > down)
                            down = j;
                    }
                }
                if (sumpoint != 0)
                {
                    sumclo += sumpoint;
                    finded = true;
                    charbegin = col;
                    break;
                }
            }
            // State for the main scan. lineshu is the current run of blank columns and
            // maxlinsbreak the longest such run. numbeginli is the blank column just before ink
            // most recently resumed, and numbackw is a fallback cut column fixed by the first rule
            // below that fires.
            col++;
            int lineshu = 0;        //连续的空白列
            int maxlinsbreak = 0;   //最多的连续空白列
            int numbeginli = -1;    //第一次空白之后重新有象素的位置
            bool afterbreak = false;
            int numbackw = -1;      //过宽时备用的切分位置
            bool canbackw = true;
            if (finded == true)
            {
                finded = false;
                int roundpoint = 0;     //只有上半部分有象素的列数
                bool onlyup = true;
                for (; col < img_weight; col++)
                {
                    bool upside = false;
                    bool downside = false;
                    bool conndle = false;
                    bool rightconn = false;
                    sumpoint = 0;
                    // Ink here is 2 or below, looser than the 1 used to find the start. middle
                    // splits the band into halves for the upper and lower flags.
                    int middle = beg_height + (end_height - beg_height + 1) / 2;
                    for (int j = beg_height; j <= end_height; j++)
                    {
                        if (lattice_str[j * img_weight + col] <= 2)
                        {
                            // A pixel with no ink among its three left neighbours marks a stroke
                            // beginning in this column. If some pixel that has ink on its left
                            // also has ink on its right, the column counts as inside a stroke and
                            // the flag is dropped.
                            if (around_leftnearside(col, j) == 0)
                            {
                                conndle = true;
                            }
                            else if (around_rightnearside(col, j) > 0)
                            {
                                rightconn = true;
                            }
                            if (j < middle)
                            {
                                upside = true;
                            }
                            else
                            {
                                downside = true;
                            }
                            sumpoint++;
                            if (j < up) //维护边界
                            {
                                up = j;
                            }
                            if (j > down)
                                down = j;
                        }
                    }
                    if (rightconn) conndle = false;
                    //记下一个备用的切分位置
                    if (col - charbegin + 1 > 16)
                    {
                        // Fallback cut: past a width of 16, the first column that begins a stroke;
                        // past 20, the first empty column; past 24, the first column with 3 or
                        // fewer ink pixels. canbackw lets the first hit win, and the fallback is
                        // used later only when the box is too wide.
                        if (canbackw && conndle)
                        {
                            numbackw = col;
                            canbackw = false;
                        }
                    }
                    if (col - charbegin + 1 > 20)
                    {
                        if (sumpoint == 0 && canbackw)
                        {
                            numbackw = col;
                            canbackw = false;
                        }
                    }
                    if (col - charbegin + 1 > 24)
                    {
                        if (sumpoint <= 3 && canbackw)
                        {
                            numbackw = col;
                            canbackw = false;
                        }
                    }
                    //只在上半部分的符号，比如引号，上边没有象素了就切开
                    if (roundpoint >= 6 && onlyup && upside == false)
                    {
                        finded = true;
                        beg_weight = col;
                        break;
                    }
                    // While every column so far has ink only in the upper half, roundpoint counts
                    // those columns. After 6 of them, a column with no upper ink cuts the box
                    // there; that test runs before the count is updated.
                    if (onlyup)
                    {
                        if (upside && !downside)
                        {
                            roundpoint++;
                        }
                        else if (upside || downside)
                        {
                            onlyup = false;
                        }
                    }
                    sumclo += sumpoint;
                    // A blank column extends the gap. An inked column resets it, records itself in
                    // end_width and, right after a gap, notes the preceding blank column in
                    // numbeginli.
                    if (sumpoint == 0)
                    {
                        lineshu++;
                        if (lineshu > maxlinsbreak)
                            maxlinsbreak = lineshu;
                    }
                    else
                    {
                        lineshu = 0;
                        end_width = col;
                        if (afterbreak)
                        {
                            numbeginli = col - 1;
                            afterbreak = false;
                        }
                    }
                    if (lineshu == 1)
                    {
                        afterbreak = true;
                    }
                    //象素太少，只是一个点
                    if (lineshu >= 2 && sumclo < 3)
                    {
                        finded = true;
                        beg_weight = col;
                        break;
                    }
                    // Two blank columns after a box at most 2 columns wide holding fewer than 10
                    // ink pixels also close it. Together with the rule above, this turns dots and
                    // specks into boxes of their own.
                    if (lineshu == 2 && col - charbegin - 1 <= 1 && sumclo < 10)
                    {
                        finded = true;
                        beg_weight = col;
                        break;
                    }
                    if (lineshu == 2)
                    {
                        // After two blank columns, when the ink so far misses the band's middle
                        // row and spans under half the band height, the box is cut if the lower
                        // half of the next 5 columns has ink. Example: band rows 100 to 129 with
                        // ink in rows 100 to 110: middle 114 lies below the ink, and 10 * 100 / 30
                        // = 33 < 50.
                        int middleline = (end_height - beg_height) / 2 + beg_height;
                        if (middleline > down || middleline < up)
                        {
                            if ((down - up) * 100 / (end_height - beg_height + 1) < 50)
                            {
                                //后面的下半部分还有象素的话就切开
                                if (getcharpointnum(middleline, end_height, col + 1, col + 6) != 0)
                                {
                                    finded = true;
                                    beg_weight = col;
                                    break;
                                }
                            }
                        }
                    }
                    if (lineshu == 3)
                    {
                        // After three blank columns, the same off-middle ink is cut outright when
                        // it spans under half the band height, or when either half of the next 5
                        // columns is empty.
                        int middleline = (end_height - beg_height) / 2 + beg_height;
                        if (middleline > down || middleline < up)
                        {
                            if ((down - up) * 100 / (end_height - beg_height + 1) < 50)
                            {
                                finded = true;
                                beg_weight = col;
                                break;
                            }
                            if (getcharpointnum(beg_height, middleline, col + 1, col + 6) == 0)
                            {
                                finded = true;
                                beg_weight = col;
                                break;
                            }
                            if (getcharpointnum(middleline, end_height, col + 1, col + 6) == 0)
                            {
                                finded = true;
                                beg_weight = col;
                                break;
                            }
                        }
                    }
                    //宽度够了，空白出现就切分
                    if (lineshu == 1 && col - charbegin > (int)(maxcharweight * 0.81))
                    {
                        finded = true;
                        beg_weight = col;
                        break;
                    }
                    // The gap rules scale with maxcharweight: 1 blank column cuts past 81 percent
                    // of it, 2 past 67, 3 past 53, 4 past 50, and 5 cut at any width. Example with
                    // 32: one blank column cuts once col - charbegin exceeds 25, and two cut once
                    // the width before the gap exceeds 21.
                    if (lineshu == 2 && col - charbegin - 1 > (int)(maxcharweight * 0.67))
                    {
                        finded = true;
                        beg_weight = col;
                        break;
                    }
                    if (lineshu == 3 && col - charbegin - 2 > (int)(maxcharweight * 0.53))
                    {
                        finded = true;
                        beg_weight = col;
                        break;
                    }
                    if (lineshu == 4 && col - charbegin - 3 > (int)(maxcharweight * 0.5))
                    {
                        finded = true;
                        beg_weight = col;
                        break;
                    }
                    if (lineshu >= 5)
                    {
                        finded = true;
                        beg_weight = col;
                        break;
                    }
                }
                // If the loop reached the image edge without a cut, a box wider than 10 columns is
                // still accepted, with beg_weight at the width, so the next call finds nothing
                // more in this band.
                if (col - charbegin > 10)
                {
                    finded = true;
                    beg_weight = col;
                }
            }
            if (finded == false)
            {
                return false;
            }
            // Width handling for overwide boxes. First, if a fallback column was recorded and the
            // width plus 2 exceeds maxcharweight, the box ends just before that column.
            bool isfreebreake = false;
            //处理过宽的文字
            if (end_width - charbegin + 3 > maxcharweight && numbackw != -1)
            {
                end_width = numbackw - 1;
                beg_weight = numbackw;
            }
            // A longest gap of exactly 4 columns in a box wider than 16 cuts at the blank column
            // before ink last resumed.
            if (maxlinsbreak == 4)
            {
                if (end_width - charbegin > 16 && numbeginli != -1)
                {
                    end_width = numbeginli - 1;
                    beg_weight = numbeginli;
                }
            }
            if (end_width - charbegin + 1 > maxcharweight && maxlinsbreak == 1
                && numbeginli - 1 - charbegin < maxcharweight * 50 / 100)
            {
                // With one-column gaps only and the last resume point in the left half, a cut is
                // searched near maxcharweight. s runs from 1 down to -maxcharweight / 2 + 1,
                // looking for a column that ifcandivision accepts; if the column before it also
                // passes, the cut falls between the two. Example: maxcharweight 32 and charbegin
                // 100 try columns 133 down to 117.
                int maxcharsum = -maxcharweight / 2;
                for (int s = 1; s > maxcharsum; s--)
                {
                    if (charbegin + maxcharweight + s <= end_width)
                    {
                        if (ifcandivision(beg_height, end_height, charbegin + maxcharweight + s))
                        {
                            if (ifcandivision(beg_height, end_height, charbegin + maxcharweight + s - 1))
                            {
                                end_width = charbegin + maxcharweight + s - 1;
                                beg_weight = charbegin + maxcharweight + s;
                            }
                            else
                            {
                                end_width = charbegin + maxcharweight + s;
                                beg_weight = charbegin + maxcharweight + s + 1;
                            }
                            isfreebreake = true;
                            break;
                        }
                    }
                }
            }
            // Otherwise a wide box ends at the blank column before ink last resumed, if there was
            // one.
            if (end_width - charbegin + 1 > maxcharweight && numbeginli != -1 && isfreebreake == false)
            {
                end_width = numbeginli - 1;
                beg_weight = numbeginli;
            }
            //有很长的横线，去掉横线再分割
            if (end_width - charbegin + 1 > maxcharweight && isfreebreake == false)
            {
                // If the box is still too wide and some row inside it has an ink run longer than
                // 13, runs of that greatest length are erased to 192. The box is then scanned
                // again from charbegin, so a horizontal rule spanning several characters stops
                // joining them.
                int maxline = 0;
                for (int i = beg_height; i <= end_height; ++i)
                {
                    int linelen = 0;
                    int rowmax = 0;
                    for (int j = charbegin; j <= end_width; ++j)
                    {
                        if (lattice_str[i * img_weight + j] <= 1)
                        {
                            linelen++;
                            if (linelen > rowmax) rowmax = linelen;
                        }
                        else
                        {
                            linelen = 0;
                        }
                    }
                    if (rowmax > maxline) maxline = rowmax;
                }
                if (maxline > 13)
                {
                    for (int i = beg_height; i <= end_height; ++i)
                    {
                        int linelen = 0;
                        for (int j = charbegin; j <= end_width; ++j)
                        {
                            if (lattice_str[i * img_weight + j] <= 1)
                            {
                                linelen++;
                                if (linelen == maxline)
                                {
                                    // Erasing walks back from the column where the run reached
                                    // maxline, so the whole run is cleared.
                                    int k = j;
                                    while (lattice_str[i * img_weight + k] <= 1)
                                    {
                                        lattice_str[i * img_weight + k] = 192;
                                        k--;
                                        if (k < charbegin) break;
                                    }
                                }
                            }
                            else
                            {
                                linelen = 0;
                            }
                        }
                    }
                    beg_weight = charbegin;
                    //递归调用一次
                    return getcharfromrow(ref h_b, ref h_e, ref w_b, ref w_e, maxcharweight, ref cutapartperfect);
                }
            }
            //在最大宽度附近找一个字间的位置
            if (end_width - charbegin + 1 > maxcharweight && isfreebreake == false)
            {
                // Next, a cut near maxcharweight is searched from s of 0 downward, without the
                // single-gap conditions.
                int maxcharsum = -maxcharweight / 2;
                for (int s = 0; s > maxcharsum; s--)
                {
                    if (ifcandivision(beg_height, end_height, charbegin + maxcharweight + s))
                    {
                        if (ifcandivision(beg_height, end_height, charbegin + maxcharweight + s - 1))
                        {
                            //在字间
                            end_width = charbegin + maxcharweight + s - 1;
                            beg_weight = charbegin + maxcharweight + s;
                        }
                        else
                        {
                            end_width = charbegin + maxcharweight + s;
                            beg_weight = charbegin + maxcharweight + s + 1;
                        }
                        break;
                    }
                }
            }
            //还是过宽，从右边找只有一个象素的列去掉再分割
            if (end_width - charbegin + 1 > maxcharweight && isfreebreake == false)
            {
                // As a last step for a wide box, the rightmost column holding exactly one ink
                // pixel is erased and the box is scanned again, so touching characters split at
                // that thin joint.
                bool exceptionfind = false;
                for (int i = end_width; i >= charbegin; --i)
                {
                    int pointnum = 0;
                    for (int j = beg_height; j <= end_height; ++j)
                    {
                        if (lattice_str[j * img_weight + i] <= 1)
                        {
                            pointnum++;
                        }
                    }
                    if (pointnum == 1)
                    {
                        for (int j = beg_height; j <= end_height; ++j)
                        {
                            if (lattice_str[j * img_weight + i] <= 1)
                            {
                                lattice_str[j * img_weight + i] = 192;
                            }
                        }
                        exceptionfind = true;
                        break;
                    }
                }
                if (exceptionfind == true)
                {
                    beg_weight = charbegin;
                    //递归调用一次
                    return getcharfromrow(ref h_b, ref h_e, ref w_b, ref w_e, maxcharweight, ref cutapartperfect);
                }
            }
            //区域里面没有真正的黑点，跳过
            bool havepoint = false;
            // A box with no pixel of value 0 is passed over by scanning again from beg_weight,
            // which already lies past it. This skips a box made only of pixels that loadimg left
            // at 1.
            for (int i = beg_height; i <= end_height; ++i)
            {
                for (int j = charbegin; j <= end_width; ++j)
                {
                    if (lattice_str[i * img_weight + j] == 0)
                    {
                        havepoint = true;
                        break;
                    }
                }
                if (havepoint) break;
            }
            if (havepoint == false)
            {
                return getcharfromrow(ref h_b, ref h_e, ref w_b, ref w_e, maxcharweight, ref cutapartperfect);
            }
            //太小的区域，跳过
            if (end_width - charbegin <= 1 && sumclo < 6)
            {
                return getcharfromrow(ref h_b, ref h_e, ref w_b, ref w_e, maxcharweight, ref cutapartperfect);
            }
            //标出字符的左右边界
            int libei = charbegin - 1;
            // Background pixels in the column left of the box get 64 and those in the column right
            // of it get 128, over rows beg_height to end_height - 1. These marks are above 2, so
            // later ink tests ignore them.
            if (libei >= 0)
            {
                for (int i = beg_height; i < end_height; ++i)
                {
                    if (lattice_str[i * img_weight + libei] == 255)
                        lattice_str[i * img_weight + libei] = 64;
                }
            }
            libei = end_width + 1;
            for (int i = beg_height; i < end_height; ++i)
            {
                if (lattice_str[i * img_weight + libei] == 255)
                    lattice_str[i * img_weight + libei] = 128;
            }
            // The box first takes the full band height; only its columns are trimmed below.
            h_b = beg_height;
            h_e = end_height;
            w_b = charbegin;
            w_e = end_width;
            //倾斜时会产生大量的小字符，不处理的话，会出现一些孤立的小区域
            if (end_height - beg_height > 10 && end_width - charbegin > 10)
            {
                // For boxes over 10 by 10, a top-left 4 by 4 area holding 1 to 3 ink pixels that
                // all fit in the square of side count + 1 is treated as a stray speck. It is
                // erased to 192 and the left edge moves to the first inked column. Example: 2 ink
                // pixels, both within rows and columns 0 to 2 of the box, are erased.
                int numnosuccess = 0;
                for (int i = beg_height; i <= beg_height + 3; ++i)
                {
                    for (int j = charbegin; j <= charbegin + 3; ++j)
                    {
                        if (lattice_str[i * img_weight + j] <= 1)
                        {
                            numnosuccess++;
                        }
                    }
                }
                if (numnosuccess <= 3 && numnosuccess > 0)
                {
                    int numinside = 0;
                    for (int i = beg_height; i <= beg_height + numnosuccess; ++i)
                    {
                        for (int j = charbegin; j <= charbegin + numnosuccess; ++j)
                        {
                            if (lattice_str[i * img_weight + j] <= 1)
                            {
                                numinside++;
                            }
                        }
                    }
                    if (numinside == numnosuccess)
                    {
                        //剔除孤立区域
                        for (int i = beg_height; i <= beg_height + 3; ++i)
                        {
                            for (int j = charbegin; j <= charbegin + 3; ++j)
                            {
                                if (lattice_str[i * img_weight + j] <= 1)
                                {
                                    lattice_str[i * img_weight + j] = 192;
                                }
                            }
                        }
                    }
                    for (int j = w_b; j <= w_e; ++j)
                    {
                        int pointnum = 0;
                        for (int i = h_b; i <= h_e; ++i)
                        {
                            if (lattice_str[i * img_weight + j] <= 1)
                            {
                                pointnum++;
                            }
                        }
                        if (pointnum > 0)
                        {
                            w_b = j;
                            break;
                        }
                    }
                }
            }
            // Trims the right edge back to the last column with ink at or below 1, so marker
            // columns and erased pixels do not widen the box.
            for (int j = w_e; j >= w_b; --j)
            {
                int pointnum = 0;
                for (int i = h_b; i <= h_e; ++i)
                {
                    if (lattice_str[i * img_weight + j] <= 1)
                    {
                        pointnum++;
                    }
                }
                if (pointnum > 0)
                {
                    w_e = j;
                    break;
                }
            }
            //右上角
            if (end_height - beg_height > 10 && end_width - charbegin > 10)
            {
                // Same check on the top-right corner over 4 rows by 3 columns, allowing up to 4
                // ink pixels.
                int numnosuccess = 0;
                for (int i = beg_height; i <= beg_height + 3; ++i)
                {
                    for (int j = w_e; j > w_e - 3; --j)
                    {
                        if (lattice_str[i * img_weight + j] <= 1)
                        {
                            numnosuccess++;
                        }
                    }
                }
                if (numnosuccess <= 4 && numnosuccess > 0)
                {
                    int numinside = 0;
                    for (int i = beg_height; i <= beg_height + numnosuccess; ++i)
                    {
                        for (int j = w_e; j >= w_e - numnosuccess; --j)
                        {
                            if (lattice_str[i * img_weight + j] <= 1)
                            {
                                numinside++;
                            }
                        }
                    }
                    if (numinside == numnosuccess)
                    {
                        //剔除孤立区域
                        for (int i = beg_height; i <= beg_height + 3; ++i)
                        {
                            for (int j = w_e; j >= w_e - 3; --j)
                            {
                                if (lattice_str[i * img_weight + j] <= 1)
                                {
                                    lattice_str[i * img_weight + j] = 192;
                                }
                            }
                        }
                    }
                    for (int j = w_b; j <= w_e; ++j)
                    {
                        int pointnum = 0;
                        for (int i = h_b; i <= h_e; ++i)
                        {
                            if (lattice_str[i * img_weight + j] <= 1)
                            {
                                pointnum++;
                            }
                        }
                        if (pointnum > 0)
                        {
                            w_b = j;
                            break;
                        }
                    }
                }
            }
            // Trims the right edge again after the corner pass.
            for (int j = w_e; j >= w_b; --j)
            {
                int pointnum = 0;
                for (int i = h_b; i <= h_e; ++i)
                {
                    if (lattice_str[i * img_weight + j] <= 1)
                    {
                        pointnum++;
                    }
                }
                if (pointnum > 0)
                {
                    w_e = j;
                    break;
                }
            }
            return true;
        }
        //得到文本的开始列数
        public int getcolben()
        {
            // Returns -1 when no band is set (both bounds 0) or the band has no ink; otherwise
            // returns the first column with a pixel at or below 1 in the band.
            if (beg_height == 0 && end_height == 0) return -1;
            for (int x = 0; x < img_weight; ++x)
            {
                int pointnum = 0;
                for (int y = beg_height; y <= end_height; ++y)
                {
                    if (lattice_str[y * img_weight + x] <= 1)
                    {
                        pointnum++;
                    }
                }
                if (pointnum > 0)
                {
                    return x;
                }
            }
            return -1;
        }
        //得到整个图片有象素的最左边一列
        public int getbencol()
        {
            // Leftmost column with ink anywhere in the image; an empty image gives 0.
            for (int x = 0; x < img_weight; ++x)
            {
                int pointnum = 0;
                for (int y = 0; y < img_length; ++y)
                {
                    if (lattice_str[y * img_weight + x] <= 1)
                    {
                        pointnum++;
                    }
                }
                if (pointnum > 0)
                {
                    return x;
                }
            }
            return 0;
        }
        //统计周围八个点中黑点的个数
        public int around(int x, int y)
        {
            // Counts the 8 neighbours at or below 1. Neighbours outside the image count as empty,
            // so a corner pixel has at most 3.
            int sum = 0;
            //判断左边是否有黑点
            if (x - 1 >= 0)
            {
                if (lattice_str[y * img_weight + x - 1] <=1)
                {
                    sum++;
                }
            }
            //判断右边是否有黑点
            if (x + 1 < img_weight)
            {
                if (lattice_str[y * img_weight + x + 1] <= 1)
                {
                    sum++;
                }
            }
            //判断上边是否有黑点
            if (y-1 >= 0)
            {
                if (lattice_str[(y-1) * img_weight + x] <=1)
                {
                    sum++;
                }
            }
            //判断下边是否有黑点
            if (y+1 < img_length)
            {
                if (lattice_str[(y+1) * img_weight + x] <=1)
                {
                    sum++;
                }
            }
            //左上
            if (x-1 >=0 && y-1 >=0)
            {
                if (lattice_str[(y-1) * img_weight + x-1] <=1)
                {
                    sum++;
                }
            }
            //左下
            if (x -1 >=0 && y+1<img_length)
            {
                if (lattice_str[(y+1) * img_weight + x-1] <=1)
                {
                    sum++;
                }
            }
            //右上
            if (x + 1 < img_weight && y-1>=0)
            {
                if (lattice_str[(y-1) * img_weight + x + 1] <=1)
                {
                    sum++;
                }
            }
            //右下
            if (x + 1 < img_weight && y +1 < img_length)
            {
                if (lattice_str[(y +1) * img_weight + x + 1] <=1)
                {
                    sum++;
                }
            }
            return sum;
        }
        public int around_leftnearside( int x,int y)
        {
            // Counts only the left, upper-left and lower-left neighbours at or below 1;
            // getcharfromrow uses a zero result to find where a stroke begins.
            int sum = 0;
            //判断左边是否有黑点
            if (x - 1 >= 0)
            {
                if (lattice_str[y * img_weight + x - 1] <=1)
                {
                    sum++;
                }
            }
            //左上
            if (x-1 >=0 && y-1 >=0)
            {
                if (lattice_str[(y-1) * img_weight + x-1] <=1)
                {
                    sum++;
                }
            }
            //左下
            if (x -1 >=0 && y+1<img_length)
            {
                if (lattice_str[(y+1) * img_weight + x-1] <=1)
                {
                    sum++;
                }
            }
            return sum;
        }
        /// <summary>
        /// 为了防止alial里面的双点
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public int around_rightnearside(int x, int y)
        {
            // Mirror of around_leftnearside for the three right neighbours.
            int sum = 0;
            //判断右边是否有黑点
            if (x + 1 < img_weight)
            {
                if (lattice_str[y * img_weight + x + 1] <=1 )
                {
                    sum++;
                }
            }
            //右上
            if (x + 1 < img_weight && y-1>=0)
            {
                if (lattice_str[(y-1) * img_weight + x + 1] <=1)
                {
                    sum++;
                }
            }
            //右下
            if (x + 1 < img_weight && y +1 < img_length)
            {
                if (lattice_str[(y +1) * img_weight + x + 1] <=1 )
                {
                    sum++;
                }
            }
            return sum;
        }
        /// <summary>
        /// 为了防止alial里面的双点
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public int around_left( int x,int y)
        {
            // Checks only the direct left neighbour, with the looser threshold 2; ifcandivision
            // pairs it with around_right.
            int sum = 0;
            //判断左边是否有黑点
            if (x - 1 >= 0)
            {
                if (lattice_str[y * img_weight + x - 1] <=2)
                {
                    sum++;
                }
            }
            return sum;
        }
        public int around_right(int x, int y)
        {
            int sum = 0;
            //判断右边是否有黑点
            if (x + 1 < img_weight)
            {
                if (lattice_str[y * img_weight + x + 1] <=2 )
                {
                    sum++;
                }
            }
            return sum;
        }
        /// <summary>
        /// 判断是否有连续字符重叠的函数
        /// </summary>
        public bool ifcandivision(int h_b,int h_e,int x)
        {
            // A column is a valid cut unless some ink pixel in it, between h_b and h_e inclusive,
            // has ink directly on both sides, which means a stroke crosses it. Example: a
            // horizontal bar through x rules the column out; a vertical stroke alone does not.
            bool findfinish = true;
            for(int i=h_b;i<=h_e;++i)
            {
                if (lattice_str[i * img_weight + x] <=1)
                {
                    //左边和右边都有字边，两个字在这里粘在一起
                    if (around_left(x, i) > 0 && around_right(x, i) > 0)
                    {
                        findfinish = false;
                        break;
                    }
                }
            }
            return findfinish;
        }

        //为了删除一些单个的点点和行行
        public void delqidianrow()
        {
            // Within the current band, every horizontal run of more than 21 pixels at or below 1
            // that ends before a non-ink pixel is erased to 192.
            int x = 0;
            int beg_x = 0;
            int sumw = 0;
            for (int y = beg_height; y <= end_height; ++y)
            {
                x = 0;
                sumw = 0;
                beg_x = 0;
                for (x = 0; x < img_weight; ++x)
                {
                    if (lattice_str[y * img_weight + x] <=1)
                    {
                        sumw++;
                        if (sumw == 1) beg_x = x;
                    }
                    else
                    {
                        if (sumw > 21)
                        {
                            for (int w = beg_x; w < x; ++w)
                            {
                                lattice_str[y * img_weight + w] = 192;
                            }
                        }
                        sumw = 0;
                        beg_x = 0;
                    }
                }
            }
        }
        /// <summary>
        /// 得到指定坐标范围内的字符点阵
        /// </summary>
        public char_lattice getsingle(int h_b, int h_e, int w_b, int w_e)
        {
            // Copies the inclusive box into a new char_lattice, taking pixels at or below 2 with
            // coordinates relative to the box's top-left corner; the image is not changed.
            char_lattice se = new char_lattice();
            charstore store = new charstore();
            int y = 0;
            int x = 0;
            store.clear();
            for (int _y = h_b; _y <= h_e; ++_y)
            {
                for (int _x = w_b; _x <= w_e; ++_x)
                {
                    if (lattice_str[_y * img_weight + _x] <=2)
                    {
                        store.change_black(x, y);
                    }
                    x++;
                }
                y++;
                x = 0;
            }
            se.putter(store);
            return se;
        }
        //按坐标取出字符点阵，放到char_single
        public bool getchar(int h_b, int h_e, int w_b, int w_e)
        {
            // Same as getsingle, but fills the shared char_single; findchar and the split searches
            // read its lattice right after this call.
            charstore store = new charstore();
            char_single.clear();
            int y = 0;
            int x = 0;
            store.clear();
            for (int _y = h_b; _y <= h_e; ++_y)
            {
                for (int _x = w_b; _x <= w_e; ++_x)
                {
                    if (lattice_str[_y * img_weight + _x] <=2)
                    {
                        store.change_black(x, y);
                    }
                    x++;
                }
                y++;
                x = 0;
            }
            char_single.putter(store);
            return true;
        }
        public bool getchar(singlecharposition single)
        {
            // Uses the stricter threshold 1, so pixels of value 2 are left out, and links the box
            // through parentsingle. A null box leaves char_single cleared and returns false.
            char_single.clear();
            if (single == null) return false;
            int y = 0;
            int x = 0;
            charstore store = new charstore();
            store.clear();
            for (int _y =single.beg_height; _y <=single.end_height; ++_y)
            {
                for (int _x = single.ben_char_w; _x <= single.end_char_w; ++_x)
                {
                    if (lattice_str[_y * img_weight + _x] <=1)
                    {
                        store.change_black(x, y);
                    }
                    x++;
                }
                y++;
                x = 0;
            }
            char_single.parentsingle = single;
            char_single.putter(store);
            return true;
        }
        /// <summary>
        /// 删除指定行
        /// </summary>
        /// <param name="num"></param>
        public void delrow(int num)
        {
            // num is a list index, not a visible-row count. Non-ink pixels in the band become 12
            // in lattice_str, and the row is then removed from the list.
            if (num < 0||num>=charslistfromimg.chars.Count) return;
            rowcharslist rows = charslistfromimg.chars[num];
            rows.delrow = true;
            for (int i = rows.rowchars[0].beg_height; i <= rows.rowchars[0].end_height; ++i)
            {
                for (int j = 0; j < img_weight; ++j)
                {
                    if (lattice_str[i * img_weight + j] > 1)
                        lattice_str[i * img_weight + j] = 12;
                }
            }
            charslistfromimg.chars.RemoveRange(num, 1);//原数据删除吧。
        }
        //删除指定图中某个文本行上的某个位置
        public void delsingleword(int row, int col)
        {
            // Marks one box as unused without removing it, so the other boxes keep their indices.
            // outchars skips the box, and the preview paints its ink with 224.
            if (row < 0 || row >= charslistfromimg.chars.Count) return;
            if (col < 0||col>=charslistfromimg.chars[row].rowchars.Count) return;
            rowcharslist single = charslistfromimg.chars[row];
            single.rowchars[col].notuse = true;
        }
        public static string bytetostr(byte[] bytes)
        {
            // Writes two uppercase hex digits per byte, so {0x0A, 0xFF} gives "0AFF". findchar
            // uses the result as a dictionary key for a lattice.
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            foreach (byte b in bytes)
            {
                builder.Append(b.ToString("X2"));
            }
            return builder.ToString();
        }
        //寻找文字位置，并且记录在那个坐标的结构中
        public void findchar(char_lattice_list charlist,ref int linepoistion,List<char_lattice> personchangechar)
        {
            // Labels the boxes of every non-deleted row, then drops rows and marks phrase spans as
            // unused. Each box gets up to two attempts. Each attempt tries, in order, an exact
            // entry in charlist.wordstore, a cached result in findstore, findsimilarmethod1
            // starting from threshold 0.7, and finally splitting the box into two or three parts.
            // Outcomes are painted into lattice_str through changepoint_sucerr and
            // changepoint_warning.
            havegetchar = true;
            pointnumindex numindex = new pointnumindex();
            Dictionary<string, singleresult> findstore = charlist.findstore;
            similarnum = 0;
            rowcharslist pararows=null;
            linepoistion = 0;
            // Collects boxes in reading order across rows, including rows dropped later, for the
            // phrase scan at the end.
            List<singlecharposition> listchars = new List<singlecharposition>();

            foreach (rowcharslist rows in charslistfromimg.chars)
            {
                if(rows.delrow==true) continue;
                // Counts the rows visited; after the loop it holds the number of rows not already
                // deleted when findchar began, and it is returned through the ref parameter.
                linepoistion = linepoistion + 1;
                rows.suc = 0;
                string sechar = "";
                singlecharposition lastsingle = null;
                // Holds the width difference between the matched glyph and its box for the most
                // recent box that produced one; the next box's retry uses it.
                int mendword = 0;
                foreach (singlecharposition single in rows.rowchars)
                {
                    listchars.Add(single);
                    single.similar_scale = 0;
                    //找不到的话，修正宽度之后再找一次
                    for (int i = 0; i < 2; ++i)
                    {
                        //每一个结构中都有从原始图像中切割下来的点阵
                        getchar(single.beg_height, single.end_height, single.ben_char_w, single.end_char_w);
                        double currentmax = 0.7;
                        // The key is the hex of the whole lattice, so boxes with identical pixels
                        // share one cache entry.
                        string charcode = bytetostr(char_single.lattice);
                        byte[] updatebuf = new byte[128];
                        Array.Copy(char_single.lattice, updatebuf, 128);
                        double similar_num = 0;
                        double similar_char = 0;
                        double similar = 0;
                        string findchar = "";
                        string findchar_num = "";
                        string findchar1 = "";
                        if (charlist.wordstore.ContainsKey(charcode))
                        {
                            // An exact stored word wins at similarity 1 without further search.
                            single.findchar = charlist.wordstore[charcode];
                            single.similar_scale =1;
                            this.changepoint_sucerr(single.beg_height, single.end_height, single.ben_char_w, single.end_char_w, true);
                            rows.suc++;
                            break;
                        }
                        if (findstore.ContainsKey(charcode))
                        {
                            singleresult result = findstore[charcode];
                            // A cached result is reused and its use count raised. Above 0.8 the
                            // box is marked as a success, otherwise as a warning; both count
                            // toward rows.suc.
                            result.usenum++;
                            single.findchar = result.chars;
                            single.similar_scale = result.similarnum;
                            //单个小区域内的评判标准
                            if (single.similar_scale > 0.8)
                            {
                                this.changepoint_sucerr(single.beg_height, single.end_height, single.ben_char_w, single.end_char_w, true);
                                rows.suc++;
                            }
                            else
                            {
                                this.changepoint_warning(single.beg_height, single.end_height, single.ben_char_w, single.end_char_w);
                                rows.suc++;
                            }
                            //只维护length
                            int length_char = single.end_char_w - single.ben_char_w + 1;
                            // Positive when the cached glyph is wider than the box. Example: glyph
                            // width 20 and box columns 40 to 57 (18 wide) give 2.
                            mendword = result.wordwidth - length_char;
                            break;
                        }
                        // findsimilarmethod1 updates currentmax through the reference, and the
                        // value it holds on return is used as the match's similarity.
                        char_lattice findlattice = charlist.findsimilarmethod1(char_single, ref similarnum, ref currentmax, numindex, personchangechar);
                        if (findlattice != null)
                        {
                            if (currentmax > 0.8)
                            {
                                single.findchar = findlattice.showchar().ToString();
                                single.similar_scale = currentmax;
                                this.changepoint_sucerr(single.beg_height, single.end_height, single.ben_char_w, single.end_char_w, true);
                                rows.suc++;
                            }
                            else
                            {
                                //相似度不够，拆开再找找看
                                findchar_num = this.findsimilarnum(single, charlist, numindex, ref similar_num);
                                findchar1 = this.findsimilarchar(single, charlist, numindex, ref similar_char);
                                if (findchar_num == "" && findchar1 != "")
                                {
                                    findchar = findchar1;
                                    similar = similar_char;
                                }
                                if (findchar_num != "" && findchar1 == "")
                                {
                                    findchar = findchar_num;
                                    similar = similar_num;
                                }
                                if (findchar_num != "" && findchar1 != "")
                                {
                                    if (similar_num > similar_char)
                                    {
                                        findchar = findchar_num;
                                        similar = similar_num;
                                    }
                                    else
                                    {
                                        findchar = findchar1;
                                        similar = similar_char;
                                    }
                                }
                                if (findchar == "")
                                {
                                    single.findchar = findlattice.showchar().ToString();
                                    single.similar_scale = currentmax;
                                }
                                else
                                {
                                    single.findchar = findchar;
                                    single.similar_scale = similar;
                                }
                                if (single.similar_scale > 0.8)
                                {
                                    this.changepoint_sucerr(single.beg_height, single.end_height, single.ben_char_w, single.end_char_w, true);
                                    rows.suc++;
                                }
                                else
                                {
                                    this.changepoint_warning(single.beg_height, single.end_height, single.ben_char_w, single.end_char_w);
                                    rows.suc++;
                                }
                            }
                            //记下识别结果，下次直接使用
                            singleresult newresult = new singleresult(updatebuf, single.findchar, single.similar_scale, findlattice.show_weight());
                            findstore.Add(charcode, newresult);
                            //只维护length
                            int length_char = single.end_char_w - single.ben_char_w + 1;
                            mendword = findlattice.show_weight() - length_char;
                            break;
                        }
                        //如果是找不到，就拆开找找看
                        findchar_num = this.findsimilarnum(single, charlist,numindex,ref similar_num);
                        findchar1 = this.findsimilarchar(single, charlist, numindex,ref similar_char);
                        if (findchar_num != "" && findchar1 == "")
                        {
                            findchar = findchar_num;
                            similar = similar_num;
                        }
                        if (findchar_num == "" && findchar1 != "")
                        {
                            findchar = findchar1;
                            similar = similar_char;
                        }
                        if (findchar_num != "" && findchar1 != "")
                        {
                            if (similar_num > similar_char)
                            {
                                findchar = findchar_num;
                                similar = similar_num;
                            }
                            else
                            {
                                findchar = findchar1;
                                similar = similar_char;
                            }
                        }
                        if(findchar=="")
                        {
                            // No result marks the box as failed; its similar_scale stays at the 0
                            // set at the start of the box.
                            this.changepoint_sucerr(single.beg_height, single.end_height, single.ben_char_w, single.end_char_w, false);
                        }
                        else
                        {
                            this.changepoint_warning(single.beg_height, single.end_height, single.ben_char_w, single.end_char_w);
                            single.findchar = findchar;
                            single.similar_scale = similar;
                            rows.suc++;
                            break;
                        }
                        // Only the first attempt can retry, and only when an earlier box in the
                        // row left a nonzero mendword. The left edge shifts by that amount and the
                        // box is matched again. Example: a mendword of 2 moves ben_char_w from 40
                        // to 42.
                        if (i == 0 && mendword != 0 && lastsingle != null)
                        {
                            //按上一个字符的宽度修正起点，再找一次
                            single.ben_char_w = single.ben_char_w + mendword;
                        }
                        else
                        {
                            mendword = 0;
                            break;
                        }
                    }
                    //如果找到，则设置，字符串等
                    if (single.findchar.Length == 1)
                    {
                        // A one-character result in the CJK Unified Ideographs range U+4E00 to
                        // U+9FFF marks the box as a Chinese character; the phrase scan below
                        // depends on this flag.
                        if (single.findchar[0] >= '一' && single.findchar[0] <= '\u9fff')
                        {
                            single.ifchineseword = true;
                        }
                    }
                    sechar += single.findchar;
                    lastsingle = single;
                }
                /////////////读完了一行的内容,进行鉴定，找到广告文字。没有广告行删除//
                int lineid = charslistfromimg.chars.Count;
                if (linepoistion == lineid)
                {
                    if (rows.suc * 100 / rows.rowchars.Count < 20)
                    {
                        rows.delrow = true;
                        // Non-ink pixels of a dropped row become 12 in lattice_str, and its boxes
                        // are taken out of charnum; the row leaves the list after the loop.
                        for (int i = rows.rowchars[0].beg_height; i <= rows.rowchars[0].end_height; ++i)
                        {
                            for (int j = 0; j < img_weight; ++j)
                            {
                                if (lattice_str[i * img_weight + j] > 1)
                                    lattice_str[i * img_weight + j] = 12;
                            }
                        }
                        this.charnum -= rows.rowchars.Count;
                        continue;
                    }
                }
                // A row starting at the left margin is dropped when its text contains one of the
                // listed phrases, if it is the first kept row or follows a kept row that ended
                // more than 60 columns short of the right edge.
                if (rows.rowchars[0].ben_char_w < 25)
                {
                    if (pararows == null || img_weight - pararows.rowchars[pararows.rowchars.Count - 1].end_char_w > 60)
                    {
                        if (sechar.Contains("小说") || sechar.Contains("章节") || sechar.Contains("网站"))
                        {
                            rows.delrow = true;
                            for (int i = rows.rowchars[0].beg_height; i <= rows.rowchars[0].end_height; ++i)
                            {
                                for (int j = 0; j < img_weight; ++j)
                                {
                                    if (lattice_str[i * img_weight + j] > 1)
                                        lattice_str[i * img_weight + j] = 12;
                                }
                            }
                            this.charnum -= rows.rowchars.Count;
                            continue;
                        }
                    }
                }
                // A row indented more than 60 columns on both sides is checked against the same
                // phrases plus one more.
                if (rows.rowchars[0].ben_char_w > 60)
                {
                    if (img_weight - rows.rowchars[rows.rowchars.Count - 1].end_char_w > 60)
                    {
                        //两边都有缩进的行，判断是不是广告
                        if (sechar.Contains("小说") || sechar.Contains("章节") || sechar.Contains("网站") || sechar.Contains("中文"))
                        {
                            rows.delrow = true;
                            for (int i = rows.rowchars[0].beg_height; i <= rows.rowchars[0].end_height; ++i)
                            {
                                for (int j = 0; j < img_weight; ++j)
                                {
                                    if (lattice_str[i * img_weight + j] > 1)
                                        lattice_str[i * img_weight + j] = 12;
                                }
                            }
                            this.charnum -= rows.rowchars.Count;
                            continue;
                        }
                    }
                }
                // pararows is the last row kept so far, used in the next row's margin check.
                pararows = rows;
            }
            // Removal runs backwards so RemoveAt does not shift the rows still to be visited.
            for (int i = charslistfromimg.chars.Count - 1; i >= 0;--i )
            {
                if (charslistfromimg.chars[i].delrow == true)
                {
                    charslistfromimg.chars.RemoveAt(i);
                    continue;
                }
            }
            /////////////////////////////////////////////////////////////////////////////////
            //////////////////加过滤广告的程序，操作字符串A吧，没错STRING//////////////////
            ////////////////////////////////////////////////////////////////////////////////
            try
            {
                List<string> deltxt1 = new List<string>();
                deltxt1.Add("百度");
                deltxt1.Add("章节");
                deltxt1.Add("更新");
                List<string> deltxt2 = new List<string>();
                deltxt2.Add("笔趣阁");
                deltxt2.Add("书迷楼");
                // Slides a window of 4 consecutive boxes over listchars. When the window's joined
                // text contains a deltxt2 phrase, the span grows to take in nearby Chinese runs
                // holding a deltxt1 phrase, and every box in the span is marked notuse. backi
                // jumps to the span end, so the window resumes after it.
                int testnum = 4;
                for (int backi = 0; backi <= listchars.Count - testnum; ++backi)
                {
                    string allstr = "";
                    for (int backj = 0; backj < testnum; ++backj)
                    {
                        allstr += listchars[backi + backj].findchar;
                    }
                    bool find = false;
                    string findd = "";
                    foreach (string temps in deltxt2)
                    {
                        if (allstr.IndexOf(temps) >= 0)
                        {
                            find = true;
                            findd = temps;
                        }
                    }
                    if (find == false) continue;
                    // index0 is the first box in the window whose text holds the phrase's first
                    // character, and index2 the first holding its last character.
                    int index0 = -1;
                    int index2 = -1;
                    for (int offset = 0; offset < testnum; ++offset)
                    {
                        if (listchars[backi + offset].findchar.IndexOf(findd[0].ToString()) >= 0)
                        {
                            if (index0 == -1)
                                index0 = backi + offset;
                        }
                        if (listchars[backi + offset].findchar.IndexOf(findd[findd.Length - 1].ToString()) >= 0)
                        {
                            if (index2 == -1)
                                index2 = backi + offset;
                        }
                    }
                    // Walks left, absorbing non-Chinese boxes such as punctuation one by one. At a
                    // Chinese run, the run is read back to front and reversed; the span reaches
                    // the box just before the run only if the run holds a deltxt1 phrase,
                    // otherwise the walk stops.
                    while (index0 - 1 >= 0)
                    {
                        //是汉字
                        if (listchars[index0 - 1].ifchineseword == false)
                        {
                            index0--;
                            continue;
                        }
                        else
                        {
                            string str1 = "";
                            int index1 = index0 - 1;
                            for (; index1 >= 0; index1--)
                            {
                                if (listchars[index1].ifchineseword == false) break;
                                str1 += listchars[index1].findchar;
                            }
                            char[] cs = str1.ToCharArray();
                            Array.Reverse(cs);
                            str1 = new string(cs);
                            //如果找到确认广告才设成∨
                            bool findbad = false;
                            //进行判断字符串
                            foreach (string strcfind in deltxt1)
                            {
                                if (str1.IndexOf(strcfind) >= 0)
                                {
                                    index0 = Math.Max(index1, 0);
                                    findbad = true;
                                    break;
                                }
                            }
                            if (findbad == false)
                                break;
                        }
                    }
                    // Walks right the same way, but a run also ends at a box that starts a
                    // paragraph, so the span does not reach into the next paragraph; here the run
                    // text is already in reading order.
                    while (index2 + 1 < listchars.Count)
                    {
                        //是汉字,假如到了最后一行怎么办呢，没事，他是第一段落，屏蔽了
                        if (listchars[index2 + 1].ifchineseword == false)
                        {
                            index2++;
                            continue;
                        }
                        else
                        {
                            string str1 = "";
                            //向后追寻，如果遇到了第一段的话，就过滤一下
                            int index1 = index2 + 1;
                            for (; index1 < listchars.Count; index1++)
                            {
                                if (listchars[index1].paragraph_ben == true)
                                    break;
                                if (listchars[index1].ifchineseword == false) break;
                                str1 += listchars[index1].findchar;
                            }
                            //如果找到确认广告才设成∨
                            bool findbad = false;
                            //进行判断字符串
                            foreach (string strcfind in deltxt1)
                            {
                                if (str1.IndexOf(strcfind) >= 0)
                                {
                                    index2 = Math.Min(index1, listchars.Count - 1);
                                    findbad = true;
                                    break;
                                }
                            }
                            if (findbad == false)
                                break;
                        }
                    }
                    // Because the left walk absorbs punctuation, the span can begin on the
                    // previous sentence's end mark, so that box is kept by moving the start one to
                    // the right. Likewise, a span ending on a paragraph start gives that box back.
                    if (listchars[index0].findchar == "。" || listchars[index0].findchar == "?" || listchars[index0].findchar == "!")
                    {
                        index0 = index0 + 1;
                    }
                    if (listchars[index2].paragraph_ben == true)
                    {
                        index2 = index2 - 1;
                    }
                    //注销掉广告的字符
                    for (int backj = index0; backj <= index2; ++backj)
                    {
                        listchars[backj].notuse = true;
                    }
                    backi = index2;
                }
            }
            catch (Exception ex)
            {
                // A failure in the phrase scan is written to the console; the labels and row
                // removals made above stay in place.
                Console.WriteLine(ex.StackTrace);
                Console.WriteLine(ex.Message);
                Console.WriteLine("过滤广告文字失败");
            }
        }
        public double getocrinfo()
        {
            // Mean similar_scale over the boxes of non-deleted rows, unused boxes included; 0 when
            // there are none.
            int allchar = 0;
            double ownrate = 0.0;
            foreach (rowcharslist row in charslistfromimg.chars)
            {
                if (row.delrow) continue;
                foreach (singlecharposition single in row.rowchars)
                {
                    allchar++;
                    ownrate += single.similar_scale;
                }
            }
            if (allchar == 0) return 0;
            else return ownrate / allchar;
        }

        public string getocrinfo_str()
        {
            // allrow counts every row in the list and worow the non-deleted ones; unused boxes are
            // left out of the character counts. noe counts boxes with a positive similarity and
            // rate those above 0.8. The last figure is the mean similarity as a percentage
            // truncated to one decimal: a mean of 0.8567 gives 856 / 10.0 = 85.6.
            int allrow = charslistfromimg.chars.Count;
            int worow = 0;
            int allchar = 0;
            int noe = 0;
            int rate = 0;
            double ownrate = 0.0;
            foreach (rowcharslist row in charslistfromimg.chars)
            {
                if (row.delrow) continue;
                worow++;
                foreach (singlecharposition single in row.rowchars)
                {
                    if (single.notuse) continue;
                    allchar++;
                    if (single.similar_scale>0)
                    {
                        noe++;
                        if (single.similar_scale > 0.8)
                        {
                            rate++;
                        }
                    }
                    ownrate += single.similar_scale;
                }
            }
            return string.Format("全文:{0}行,有效{1}行。总共{2}个字,识别{3}个,有效{4}.识别率{5}",
                allrow,worow,allchar,noe,rate,allchar == 0 ? 0 : (int)((ownrate/allchar)*1000)/10.0);
        }
        public List<char_lattice> gettestchar()
        {
            // Takes the first box of each non-deleted row, up to 20 rows, and returns separate
            // lattice copies made by getsingle.
            List<char_lattice> listres = new List<char_lattice>();
            foreach (rowcharslist row in charslistfromimg.chars)
            {
                if (row.delrow) continue;
                foreach (singlecharposition single in row.rowchars)
                {
                    char_lattice f = getsingle(single.beg_height, single.end_height, single.ben_char_w, single.end_char_w);
                    listres.Add(f);
                    break;
                }
                if (listres.Count >= 20) break;
            }
            return listres;
        }
        public string outchars(programsetting programset)
        {
            // Builds the text row by row, skipping rows with no success, rows under 30 percent
            // success, a last row under 50 percent, and deleted rows. Example: 10 boxes with 4
            // successes give 40 percent, kept unless it is the last row. A row whose first box
            // starts past column 25 gets a <br/> prefix as a paragraph break; unused or blank
            // boxes add nothing.
            string outword ="";
            for (int i = 0; i < charslistfromimg.chars.Count; ++i)
            {
                rowcharslist row = charslistfromimg.chars[i];
                if (row.suc == 0) continue;
                if (row.suc * 100 / row.rowchars.Count < 30) continue;
                if (i == charslistfromimg.chars.Count - 1)
                {
                    if (row.suc * 100 / row.rowchars.Count < 50) continue;
                }
                if (row.delrow) continue;
                singlecharposition single = row.rowchars[0];
                if (single.ben_char_w > 25)
                    outword += "<br/>";
                foreach (singlecharposition poist in row.rowchars)
                {
                    if (poist.notuse) continue;
                    string s = poist.findchar;
                    if (s == " " || s=="") s = "";
                    outword += s;
                }
            }
            // When both listed phrases appear and the first begins within the last 100 characters,
            // everything from it to the end is cut.
            if (outword.Contains("未完待续") && outword.Contains("欲知后事如何"))
            {
                int pointindex = outword.IndexOf("未完待续");
                if (outword.Length - pointindex < 100)
                outword = outword.Remove(pointindex);
            }
            try
            {
                // Each loop finds the first occurrence of a listed phrase and looks up to 39
                // characters back and forward for the listed opening and closing characters, then
                // removes the span between them inclusive. It repeats while a removal happened, so
                // an occurrence without both delimiters ends the loop and stays. A delimiter at
                // position 0 is not used. Example: delimiters at 3 and 10 around a phrase at 4
                // remove 8 characters.
                bool quitwhiile = true;
                while (quitwhiile == true)
                {
                    quitwhiile = false;
                    if (outword.IndexOf("书迷楼") >= 0)
                    {
                        int binddi = outword.IndexOf("书迷楼");
                        int kuobigin = -1;
                        int kuoend = -1;
                        for (int yi = 0; yi < 40; ++yi)
                        {
                            if (kuobigin == -1 && binddi - yi > 0)
                            {
                                if (outword[binddi - yi] == '(' || outword[binddi - yi] == '\xFF08')
                                    kuobigin = binddi - yi;
                            }
                            if (kuoend == -1 && binddi + yi < outword.Length)
                            {
                                if (outword[binddi + yi] == ')' || outword[binddi + yi] == '\xFF09')
                                    kuoend = binddi + yi;
                            }
                        }
                        if (kuobigin > 0 && kuoend > 0)
                        {
                            outword = outword.Remove(kuobigin, kuoend - kuobigin + 1);
                            quitwhiile = true;
                        }
                    }
                }
                // The three loops below work the same way with other phrases and delimiter sets,
                // some of which include the '>' and '<' that border a <br/> marker.
                quitwhiile = true;
                while (quitwhiile == true)
                {
                    quitwhiile = false;
                    if (outword.IndexOf("百度搜索笔趣") >= 0)
                    {
                        int binddi = outword.IndexOf("百度搜索笔趣");
                        int kuobigin = -1;
                        int kuoend = -1;
                        for (int yi = 0; yi < 40; ++yi)
                        {
                            if (kuobigin == -1 && binddi - yi > 0)
                            {
                                if (outword[binddi - yi] == '\xFF0C' || outword[binddi - yi] == '\x3002'
                                    || outword[binddi - yi] == '^' || outword[binddi - yi] == '>')
                                    kuobigin = binddi - yi;
                            }
                            if (kuoend == -1 && binddi + yi < outword.Length)
                            {
                                if (outword[binddi + yi] == '\xFF0C' || outword[binddi + yi] == '\x3002'
                                    || outword[binddi + yi] == '<')
                                    kuoend = binddi + yi;
                            }
                        }
                        if (kuobigin > 0 && kuoend > 0)
                        {
                            outword = outword.Remove(kuobigin, kuoend - kuobigin + 1);
                            quitwhiile = true;
                        }
                    }
                }
                quitwhiile = true;
                while (quitwhiile == true)
                {
                    quitwhiile = false;
                    if (outword.IndexOf("百度搜书名") >= 0)
                    {
                        int binddi = outword.IndexOf("百度搜书名");
                        int kuobigin = -1;
                        int kuoend = -1;
                        for (int yi = 0; yi < 40; ++yi)
                        {
                            if (kuobigin == -1 && binddi - yi > 0)
                            {
                                if (outword[binddi - yi] == '\xFF0C' || outword[binddi - yi] == '\x3002'
                                    || outword[binddi - yi] == '>')
                                    kuobigin = binddi - yi;
                            }
                            if (kuoend == -1 && binddi + yi < outword.Length)
                            {
                                if (outword[binddi + yi] == '\xFF0C' || outword[binddi + yi] == '\x3002'
                                    || outword[binddi + yi] == '<')
                                    kuoend = binddi + yi;
                            }
                        }
                        if (kuobigin > 0 && kuoend > 0)
                        {
                            outword = outword.Remove(kuobigin, kuoend - kuobigin + 1);
                            quitwhiile = true;
                        }
                    }
                }
                quitwhiile = true;
                while (quitwhiile == true)
                {
                    quitwhiile = false;
                    if (outword.IndexOf("笔趣阁") >= 0)
                    {
                        int binddi = outword.IndexOf("笔趣阁");
                        int kuobigin = -1;
                        int kuoend = -1;
                        for (int yi = 0; yi < 40; ++yi)
                        {
                            if (kuobigin == -1 && binddi - yi > 0)
                            {
                                if (outword[binddi - yi] == '(' || outword[binddi - yi] == '\xFF08'
                                    || outword[binddi-yi]== '\x3010' || outword[binddi-yi]=='\x25CE'
                                    || outword[binddi-yi]=='\xFF3E' || outword[binddi - yi] == '>')
                                    kuobigin = binddi - yi;
                            }
                            if (kuoend == -1 && binddi + yi < outword.Length)
                            {
                                if (outword[binddi + yi] == ')' || outword[binddi + yi] == '\xFF09'
                                    || outword[binddi+yi]=='\x3011' ||outword[binddi+yi]=='\x25CE' 
                                    || outword[binddi + yi]=='\xFF3E' || outword[binddi + yi] == '<')
                                    kuoend = binddi + yi;
                            }
                        }
                        if (kuobigin > 0 && kuoend > 0)
                        {
                            outword = outword.Remove(kuobigin, kuoend - kuobigin + 1);
                            quitwhiile = true;
                        }
                    }
                }
                // Replaces a chapter ending when the configured string occurs within the last
                // twentieth of the text. Everything from it, or from a bracket just before it, to
                // the end becomes chapterendreplace. Example: length 2000 with the string at 1950
                // gives 50 < 100, so the tail is replaced; at 1800 the text is left alone.
                if (programset.dealwithchapter)
                {
                    if (outword.IndexOf(programset.chapterendstr) >= 0)
                    {
                        int beginindex = outword.IndexOf(programset.chapterendstr);
                        int benginde = beginindex;
                        int endindex = -1;
                        if(outword[benginde-1]=='(' || outword[benginde-1]=='\xFF08')
                        {
                            benginde--;
                        }
                        if (outword.Length - beginindex < outword.Length / 20)
                        {
                            endindex = outword.Length - 1;
                        }
                        
                        if(benginde>0 && endindex>0)
                        {
                            outword = outword.Remove(benginde,endindex-benginde+1);
                            outword = outword.Insert(benginde, programset.chapterendreplace);
                            quitwhiile = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions during cleanup are written to the console, and the text as processed
                // up to that point is returned.
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
            return outword;
        }
        public string outchars_publish(programsetting programset)
        {
            // Same text with the paragraph markers turned into carriage return and line feed
            // pairs.
            return outchars(programset).Replace("<br/>", "\r\n");
        }
        public bool getcharcoordinate(int x, int y)
        {
            // Finds the first box containing (x, y) in source coordinates, searching deleted rows
            // too, and copies its pixels at or below 1 into char_single. With no hit it returns
            // false and leaves char_single cleared.
            charstore store = new charstore();
            char_single.clear();
            singlecharposition poist = null;
            foreach (rowcharslist rows in charslistfromimg.chars)
            {
                foreach (singlecharposition single in rows.rowchars)
                {
                    if (single.ifcontainpoint(x, y))
                    {
                        poist = single;
                        break;
                    }
                }
                if (poist != null) break;
            }
            if (poist != null)
            {
                int t = 0;
                int k = 0;
                store.clear();
                for (int _y1 = poist.beg_height; _y1 <= poist.end_height; ++_y1)
                {
                    for (int _x1 = poist.ben_char_w; _x1 <= poist.end_char_w; ++_x1)
                    {
                        if (lattice_str[_y1 * img_weight + _x1] <=1)
                        {
                            store.change_black(k, t);
                        }
                        k++;
                    }
                    t++;
                    k = 0;
                }
                char_single.parentsingle = poist;
                char_single.putter(store);
                return true;
            }
            else return false;
        }
        public bool getcharcoordinate(int x, int y, ref int selectrow, ref int selectcol, ref double similarnum)
        {
            // Takes preview coordinates. For each visible row, y is tested after subtracting 24
            // per visible row above it, matching the spacer layout; for example, y of 70 in the
            // second visible row is tested as 46. The visible row index, box index and similarity
            // come back through the refs, which keep their values on a miss. Pixels at or below 2
            // are copied, unlike the overload above.
            charstore store = new charstore();
            store.clear();
            char_single.clear();
            singlecharposition poist = null;
            int row = 0;
            int col = 0;
            foreach (rowcharslist rows in charslistfromimg.chars)
            {
                if (rows.delrow) continue;
                if (rows.rowchars.Count == 0)
                {
                    continue;
                }
                col = 0;
                foreach (singlecharposition single in rows.rowchars)
                {
                    if (single.ifcontainpoint(x, y - row * 24))
                    {
                        poist = single;
                        selectrow = row;
                        selectcol = col;
                        similarnum = single.similar_scale;
                        break;
                    }
                    col++;
                }
                row++;
                if (poist != null) break;
            }
            if (poist != null)
            {
                int t = 0;
                int k = 0;
                for (int _y1 = poist.beg_height; _y1 <= poist.end_height; ++_y1)
                {
                    for (int _x1 = poist.ben_char_w; _x1 <= poist.end_char_w; ++_x1)
                    {
                        if (lattice_str[_y1 * img_weight + _x1] <=2)
                        {
                            store.change_black(k, t);
                        }
                        k++;
                    }
                    t++;
                    k = 0;
                }
                char_single.parentsingle = poist;
                char_single.putter(store);
                return true;
            }
            else return false;
        }

        //标记为需要注意的字符
        public void changepoint_warning(int h_b, int h_e, int w_b, int w_e)
        {
            // Within the box, background pixels and the 13 and 11 marks become 14; ink is
            // untouched.
            for (int i = h_b; i <= h_e; ++i)
            {
                for (int j = w_b; j <= w_e; ++j)
                {
                    if (lattice_str[i * img_weight + j] == 255 || lattice_str[i * img_weight + j] == 13 || lattice_str[i * img_weight + j] == 11)
                    {
                        lattice_str[i * img_weight + j] = 14;
                    }
                }
            }
        }
        /// <summary>
        /// 标记识别成功或者失败
        /// </summary>
        public void changepoint_sucerr(int h_b, int h_e, int w_b, int w_e, bool ifsuc)
        {
            // Failure turns background, 13 and 14 inside the box into 11, and success turns them
            // into 13. A later call for the same box replaces the earlier mark, so the last
            // outcome shows.
            if (!ifsuc)
            {
                for (int i = h_b; i <= h_e; ++i)
                {
                    for (int j = w_b; j <= w_e; ++j)
                    {
                        if (lattice_str[i * img_weight + j] == 255 || lattice_str[i * img_weight + j] == 13 || lattice_str[i * img_weight + j] == 14)
                        {
                            lattice_str[i * img_weight + j] = 11;
                        }
                    }
                }
            }
            else
            {
                for (int i = h_b; i <= h_e; ++i)
                {
                    for (int j = w_b; j <= w_e; ++j)
                    {
                        if (lattice_str[i * img_weight + j] == 255 || lattice_str[i * img_weight + j] == 13 || lattice_str[i * img_weight + j] == 14)
                        {
                            lattice_str[i * img_weight + j] = 13;
                        }
                    }
                }
            }
        }
        //把区域拆成几个数字来找
        public string findsimilarnum(singlecharposition single, char_lattice_list charlist,pointnumindex numindex,ref double similar_num)
        {
            // Splits a box into pieces, looks each up with charlist.findsimilarnum, and joins the
            // labels when every piece matches; otherwise it returns an empty string. length is end
            // minus begin, one less than the pixel width. For lengths 11 to 24 there are two
            // pieces, and the first match wins on each side. Example: length 20 and begin 40 give
            // beginz 8; left ends 52 down to 48 are tried, and right starts 48 to 52.
            string findchar = "";
            if (single == null) return findchar;
            int length = single.end_char_w - single.ben_char_w;
            if (length > 10 && length < 25)
            {
                int beginz = length / 2 - 2;
                char_lattice findchar1 = null;
                char_lattice findchar2 = null;
                for (int j = 4; j >= 0; j--)
                {
                    getchar(single.beg_height, single.end_height, single.ben_char_w, single.ben_char_w + beginz + j);
                    findchar1 = charlist.findsimilarnum(char_single, ref similarnum,numindex,ref similar_num);
                    if(findchar1!=null) break;
                }
                for (int j = 0; j < 5; j++)
                {
                    getchar(single.beg_height, single.end_height, single.ben_char_w + beginz + j, single.end_char_w);
                    findchar2 = charlist.findsimilarnum(char_single, ref similarnum, numindex, ref similar_num);
                    if (findchar2 != null) break;
                }
                if (findchar1 != null && findchar2 != null)
                {
                    findchar += findchar1.showchar();
                    findchar += findchar2.showchar();
                    // The value held in similar_num after the lookups is divided by the number of
                    // pieces.
                    similar_num = similar_num / 2;
                }
            }
            else if (length >= 25 && length < 32)
            {
                // For lengths 25 to 31 there are three pieces of about length / 3, each with up to
                // 2 extra columns, and the third piece's end is clamped to the box. Example:
                // length 27 and begin 40 give beginz 9; the pieces end at 49 to 51, then span 49
                // to 58-60, then 58 to 67.
                int beginz = length / 3;
                char_lattice findchar1 = null;
                char_lattice findchar2 = null;
                char_lattice findchar3 = null;
                for (int j = 0; j < 3; j++)
                {
                    getchar(single.beg_height, single.end_height, single.ben_char_w, single.ben_char_w + beginz + j);
                    findchar1 = charlist.findsimilarnum(char_single, ref similarnum,numindex,ref similar_num );
                    if(findchar1!=null) break;
                }
                for (int j = 0; j < 3; j++)
                {
                    getchar(single.beg_height, single.end_height, single.ben_char_w + beginz, single.ben_char_w + beginz + beginz + j);
                    findchar2 = charlist.findsimilarnum(char_single, ref similarnum, numindex, ref similar_num);
                    if(findchar2!=null) break;
                }
                for (int j = 0; j < 3; j++)
                {
                    int thirdend = single.ben_char_w + beginz * 3 + j;
                    if (thirdend > single.end_char_w) thirdend = single.end_char_w;
                    getchar(single.beg_height, single.end_height, single.ben_char_w + beginz * 2, thirdend);
                    findchar3 = charlist.findsimilarnum(char_single, ref similarnum, numindex, ref similar_num);
                    if(findchar3!=null) break;
                }
                if (findchar1 != null && findchar2 != null && findchar3 != null)
                {
                    findchar += findchar1.showchar();
                    findchar += findchar2.showchar();
                    findchar += findchar3.showchar();
                    similar_num = similar_num / 3;
                }
            }
            return findchar;
        }
        /// <summary>
        /// Same splitting as findsimilarnum, but matched with charlist.findsimilarchar, with the
        /// split point one column further right (length / 2 - 1) and left-piece ends tried from 5
        /// extra columns down. Example: length 20 and begin 40 give left ends 54 down to 49 and
        /// right starts 49 to 53.
        /// </summary>
        public string findsimilarchar(singlecharposition single, char_lattice_list charlist,pointnumindex numindex, ref double similar)
        {
            string findchar = "";
            if (single == null) return findchar;
            int length = single.end_char_w - single.ben_char_w;
            if (length > 10 && length < 25)
            {
                int beginz = length / 2 -1;
                char_lattice findchar1 = null;
                char_lattice findchar2 = null;
                for (int j = 5; j >= 0; j--)
                {
                    getchar(single.beg_height, single.end_height, single.ben_char_w, single.ben_char_w + beginz + j);
                    findchar1 = charlist.findsimilarchar(char_single, ref similarnum, numindex, ref similar);
                    if(findchar1!=null) break;
                }
                for (int j = 0; j < 5; j++)
                {
                    getchar(single.beg_height, single.end_height, single.ben_char_w + beginz + j, single.end_char_w);
                    findchar2 = charlist.findsimilarchar(char_single, ref similarnum, numindex, ref similar);
                    if(findchar2!=null) break;
                }
                if (findchar1 != null && findchar2 != null)
                {
                    findchar += findchar1.showchar();
                    findchar += findchar2.showchar();
                    similar = similar / 2;
                }
            }
            // The three-piece branch uses the same boundaries as in findsimilarnum.
            if (length >= 25 && length < 32)
            {
                int beginz = length / 3;
                char_lattice findchar1 = null;
                char_lattice findchar2 = null;
                char_lattice findchar3 = null;
                for (int j = 0; j < 3; j++)
                {
                    getchar(single.beg_height, single.end_height, single.ben_char_w, single.ben_char_w + beginz + j);
                    findchar1 = charlist.findsimilarchar(char_single, ref similarnum, numindex, ref similar);
                    if(findchar1!=null) break;
                }
                for (int j = 0; j < 3; j++)
                {
                    getchar(single.beg_height, single.end_height, single.ben_char_w + beginz, single.ben_char_w + beginz + beginz + j);
                    findchar2 = charlist.findsimilarchar(char_single, ref similarnum, numindex, ref similar);
                    if(findchar2!=null) break;
                }
                for (int j = 0; j < 3; j++)
                {
                    int thirdend = single.ben_char_w + beginz * 3 + j;
                    if (thirdend > single.end_char_w) thirdend = single.end_char_w;
                    getchar(single.beg_height, single.end_height, single.ben_char_w + beginz * 2,thirdend);
                    findchar3 = charlist.findsimilarchar(char_single, ref similarnum, numindex, ref similar);
                    if(findchar3!=null) break;
                }
                if (findchar1 != null && findchar2 != null && findchar3 != null)
                {
                    findchar += findchar1.showchar();
                    findchar += findchar2.showchar();
                    findchar += findchar3.showchar();
                    similar = similar / 3;
                }
            }
            return findchar;
        }
        /// <summary>
        /// 读取imaga图片
        /// </summary>
        public bool loadimg(string imgfilename,int threshold_color,bool ignore0,int maxcharweight,int maxcharheight,int delline)
        {
            // Reads the file, decodes it with System.Drawing, thresholds it into an ink buffer and
            // segments it. A read or decode failure returns false before any state changes.
            byte[] contect = dalridor.belnelix_file_operate.readfile(imgfilename);
            if (contect == null) return false;
            System.Drawing.Bitmap bmp=null;
            try
            {
                if (contect[contect.Length - 1] != 59)
                {
                    byte[] a=new byte[contect.Length+1];
                    a[contect.Length]=59;
                     Array.Copy(contect,a,contect.Length);
                     contect=a;
                }
                System.IO.Stream strea = new System.IO.MemoryStream(contect) ;
                 bmp = new System.Drawing.Bitmap(strea);
                
            }
            catch
            {
                return false;
            }
            // This img_length is a local pixel count that hides the field of the same name; the
            // field is set later by addimg from the bitmap height.
            int img_length = bmp.Size.Width * bmp.Size.Height;
            byte[] lattice_str = new byte[img_length];
            Array.Clear(lattice_str, 0, img_length);
            System.Drawing.Rectangle rect=new System.Drawing.Rectangle(0,0,bmp.Size.Width,bmp.Size.Height);
            // LockBits with the 24-bit format returns pixels as blue, green, red triples whatever
            // the file's format; offset skips the padding at the end of each stride.
            System.Drawing.Imaging.BitmapData bmpdata = bmp.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly,System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            int row = 0;
            int offset = bmpdata.Stride - bmpdata.Width * 3;
            IntPtr ptr = bmpdata.Scan0;
            int bytes = bmpdata.Stride * bmp.Size.Height;

            byte[] bytess = new byte[bmpdata.Stride * bmp.Size.Height];
            System.Runtime.InteropServices.Marshal.Copy(ptr, bytess, 0, bytes);
            bmp.UnlockBits(bmpdata);

            int p = 0;
            int b = 0, g = 0, r = 0;
            int m = 1;
            int backai = 0;
            for (int i = 0; i < bmpdata.Height; i++)
            {
                for (int j = 0; j < bmpdata.Width; j++)
                {
                    b = bytess[p]; p++;
                    g = bytess[p]; p++;
                    r = bytess[p]; p++;

                    // Gray level uses the luma weights 0.299, 0.587 and 0.114. Levels above
                    // threshold_color become background 255 and the rest become ink. m counts dark
                    // pixels starting from 1, which also keeps the percentage below from dividing
                    // by zero.
                    lattice_str[row] = (byte)(0.299 * r + 0.587 * g + 0.114 * b);

                    if (lattice_str[row] > threshold_color)
                    {
                        lattice_str[row] = 255;
                    }
                    else
                    {
                        m++;
                        // With ignore0, pure black pixels are kept at 1 instead of 0. They still
                        // count as ink in the tests at or below 1, but the value-0 tests in noise
                        // removal, line erasing and getcharfromrow's empty-box check pass over
                        // them.
                        if (lattice_str[row] == 0 && ignore0 == true)
                        {
                            lattice_str[row] = 1;
                            backai++;
                        }
                        else
                        {
                            lattice_str[row] = 0;
                        }
                    }
                    row++;
                }
                p += offset;
            }
            // If pure black makes up under 40 percent of the dark pixels, the value-1 pixels
            // revert to 0. Example: 1000 dark pixels, 300 of them pure black: m is 1001 and 300 *
            // 100 / 1001 = 29, so they revert.
            if((backai*100/m)<40)
            {
                for(int hy=0;hy<lattice_str.Length;++hy)
                {
                    if(lattice_str[hy]==1) lattice_str[hy]=0;
                }
            }
            this.addimg(lattice_str, bmp.Size.Width, bmp.Size.Height);
            bmp.Dispose();
            // Sizes of -1 ask for estimation: averagecharlen with a limit of 32 gives the height,
            // and the width is one more. Example: an average of 20 gives height 20 and width 21.
            if(maxcharweight==-1 && maxcharheight==-1)
            {
             maxcharheight= this.averagecharlen(32);
             maxcharweight = maxcharheight+1;
            }
            // Segmentation here applies comminute's margin rules for dropping rows; the crop
            // methods call comminute without them.
            this.comminute(maxcharweight, maxcharheight, true, delline);
            return true;
        }
    }
}
