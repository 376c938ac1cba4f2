/*
 * Keeps a library of rendered character lattices for matching: a main list, digit and letter
 * sublists, a store of results keyed by lattice, and a map from lattice to character. initword
 * draws GB2312 codes (code page 936) in a chosen font onto a 32x32 bitmap and thresholds each
 * glyph into a black/white lattice. It feeds those lattices through addsingle, addnumsingle and
 * addcharsingle. The findsimilar methods score a candidate lattice against those lists in up to
 * three passes, running a looser comparison only while the best score stays too low. madetobyte
 * and init turn the whole library into tagged byte records and back, and the change flag records
 * whether a save is due.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;


namespace orc_getchars
{
	public  class char_lattice_list
	{
        /// <summary>
        /// Font family name used by initword and supplyword; saved and restored as code page 936
        /// bytes.
        /// </summary>
        public string wordstyle = "";
        /// <summary>
        /// Font size passed to initword and reused unchanged by supplyword.
        /// </summary>
        public int wordsize = 0;
		/// <summary>
		/// Brightness cut-off from 0 to 255 used by initword: a gray value above it becomes white,
		/// at or below it becomes black. init restores 170 when the record is absent.
		/// </summary>
		public int yuzhi=170;
        /// <summary>
        /// Saved with the library and restored as 0 when absent; nothing else in this class reads
        /// it.
        /// </summary>
        public int dealwithlongline = 0;
        /// <summary>
        /// Saved as a double and restored as 0.7 when absent; the matching methods here use their
        /// own fixed thresholds instead of this value.
        /// </summary>
        public double minpass = 0.7;
                               //内容
        public List<char_lattice> charlist = new List<char_lattice>();  //比较用的
        /// <summary>
        /// Digit lattices; the field is private, so outside code reaches it only through
        /// addnumsingle, the replacement step in addsingle and shownumcount.
        /// </summary>
        List<char_lattice> charlistnum = new List<char_lattice>();
        public List<char_lattice> charlistchar = new List<char_lattice>();
        /// <summary>
        /// Keyed by the uppercase hex text of each result's lattice; init rebuilds the keys from
        /// the saved values.
        /// </summary>
        public Dictionary<string, singleresult> findstore = new Dictionary<string, singleresult>();

        /// <summary>
        /// Maps the hex text of a lattice to the character it stands for. init adds only the first
        /// character seen for each lattice, and clear does not empty this map.
        /// </summary>
        public Dictionary<string, string> wordstore = new Dictionary<string, string>();

        //控制用
        bool change = false;         //false 没有改变
        //大小
        public int maxwidth = 32;
		/// <summary>
		/// Like maxwidth, this starts at 32, is reset to 0 by clear, then grows in init to the
		/// largest value among loaded lattices.
		/// </summary>
		public int maxheight = 32;

        /// <summary>
        /// Appends to charlist, then puts the new lattice in place of the first entry with the same
        /// character in charlistchar and in charlistnum, moving it to the end of that sublist. A
        /// character absent from a sublist is not added there. The foreach may call Remove only
        /// because it breaks straight after. Every call marks the library as changed.
        /// </summary>
        public void addsingle(char_lattice single)
        {
            if (single != null)
            charlist.Add(single);

            foreach (char_lattice item in charlistchar)
            {
                if (item.showchar() == single.showchar())
                {
                    charlistchar.Remove(item);
                    charlistchar.Add(single);
                    break;
                }
               

            }
            foreach (char_lattice item in charlistnum)
            {
                if (item.showchar() == single.showchar())
                {
                    charlistnum.Remove(item);
                    charlistnum.Add(single);
                    break;
                }


            }


            change = true;
        }
        /// <summary>
        /// Appends to the digit sublist only; charlist is left alone, which is why initword calls
        /// addsingle for the same lattice as well.
        /// </summary>
        public void addnumsingle(char_lattice single)
        {
            if (single != null)
                charlistnum.Add(single);

            change = true;
        }
        /// <summary>
        /// Appends to the letter sublist only; charlist is not touched.
        /// </summary>
        public void addcharsingle(char_lattice single)
        {
            if (single != null)
                charlistchar.Add(single);

            change = true;
        }

        /// <summary>
        /// Returns a space for any index outside 0..Count-1 instead of throwing.
        /// </summary>
        public char showchar(int i)
        {
            if ((i < 0) || (i >= charlist.Count))
                return ' ';
            else return charlist[i].showchar();
        }

        /// <summary>
        /// Scans from the end, so the most recently added entry for the character is kept and
        /// returned, and earlier duplicates are removed as they are met. This means the call edits
        /// charlist. Example: matches at indexes 2 and 5 return the entry that was at 5 and drop
        /// the one at 2. Returns null when nothing matches. The removal does not set change.
        /// </summary>
        public char_lattice findchar(char temp)
        {
            char_lattice findl=null;
            for (int i = charlist.Count - 1; i >= 0; i--)
            {
                if (charlist[i].showchar() == temp)
                {
                    if(findl==null)
                        findl = charlist[i];
                    else
                    {
                        charlist.RemoveAt(i);
                    }
                   
                }
            } //end of for i
            return findl;
        }
        //删除字
        public void delchar(char temp)
        {
            // Removes only the first matching entry and sets change only when one is found;
            // returning right after Remove stops the foreach from continuing over the altered
            // list.
            foreach (char_lattice item in charlist)
            {
                if (item.showchar() == temp)
                {
                    change = true;
                    charlist.Remove(item);
                    return;
                }
            }
        }

		public int showcount()
		{
			return charlist.Count;
		}

        public int shownumcount()
        {
            return charlistnum.Count;
        }

        public int showcharcount()
        {
            return charlistchar.Count;
        }

		/// <summary>
		/// Also empties findstore and zeroes the size bounds, which init relies on when it
		/// recomputes them. wordstore and the setting fields are kept.
		/// </summary>
		public void clear()
		{
			maxwidth=0;
			maxheight=0;
			charlist.Clear();
            charlistnum.Clear();
            charlistchar.Clear();
            findstore.Clear();
            change = true;
		}

        /// <summary>
        /// Drops only the digit and letter sublists; charlist keeps every lattice.
        /// </summary>
        public void clearnumchar()
        {
            
            charlistnum.Clear();
            charlistchar.Clear();
            change = true;
        }
        /// <summary>
        /// True after any add, delete or clear since the last successful load or save.
        /// </summary>
        public bool showneedsave()
		{
			return change;
		}
		/// <summary>
		/// Writes one tagged record per lattice in each list, then the findstore values, then the
		/// settings. findstore keys are not written because init rebuilds them from the lattices.
		/// wordstore and the size bounds are not written either. Numbers go through BitConverter,
		/// so their byte order follows the machine.
		/// </summary>
		public byte[] madetobyte()
		{
			//制作内容
			dalridor.belnelix_classsave_function addlist=new dalridor.belnelix_classsave_function();
			for(int i=0;i<charlist.Count;i++)
			{
				addlist.addsingle("charlist",charlist[i].madetobyte());
			}
            for (int i = 0; i < charlistnum.Count; i++)
            {
                addlist.addsingle("charlistnum", charlistnum[i].madetobyte());
            }
            for (int i = 0; i < charlistchar.Count; i++)
            {
                addlist.addsingle("charlistchar", charlistchar[i].madetobyte());
            }

            foreach (KeyValuePair<string, singleresult> item in findstore)
            {
                addlist.addsingle("findstore", item.Value.madetobyte());

            }

            // Text goes through code page 936, and init decodes it with the same page.
            addlist.addsingle("wordstyle", Encoding.GetEncoding(936).GetBytes(wordstyle));
            addlist.addsingle("wordsize", BitConverter.GetBytes(wordsize));
            addlist.addsingle("yuzhi", BitConverter.GetBytes(yuzhi));

            addlist.addsingle("dealwithlongline", BitConverter.GetBytes(dealwithlongline));
            addlist.addsingle("minpass", BitConverter.GetBytes(minpass));

            return addlist.makebyte();
		}
        /// <summary>
        /// Turns each byte into two uppercase hex digits, e.g. {0x0A, 0xFF} gives "0AFF"; an empty
        /// array gives an empty string. The result is the key used for wordstore and findstore.
        /// </summary>
        public static string bytetostr(byte[] bytes)
        {
            StringBuilder   sb = new StringBuilder();
            foreach (byte b in bytes)
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
  
		/// <summary>
		/// Calls clear first, so the library ends up holding only what the buffer contains. Each
		/// list is read by repeatedly finding the next record with its tag. A record whose lattice
		/// fails to init is skipped. One scratch charstore is shared by every decode. Returns false
		/// when wordstyle or wordsize is missing, though the lists are still loaded; the other
		/// settings fall back to their defaults.
		/// </summary>
		public bool init(byte[] con)
		{
             charstore  store=new charstore ();

            bool returnvalue =true;
      
            clear();
			dalridor.belnelix_classsave_function addlist=new dalridor.belnelix_classsave_function();
			addlist.initfrombyte(con);
			int seek_begin=0;
			int ptr=addlist.find("charlist",seek_begin); //预找点
			while(ptr>=0)
			{
				char_lattice get=new char_lattice();
				// A failed decode drops this record, but the search still moves past it.
				if(get.init(addlist.savelist[ptr].con,store))
				{
					charlist.Add(get);

                    // Grow the bounds to the widest and tallest loaded lattice; clear set them to
                    // 0 beforehand.
                    if (maxwidth < get.show_weight())
					{
						maxwidth=get.show_weight();
					}
					if (maxheight <get.show_height())
					{
						maxheight=get.show_height();
					}

                    //恢复wordstore
                    try
                    {
                        // Any error while rebuilding wordstore is written to the console and does
                        // not stop the load.
                        string wordstr = bytetostr(get.lattice);
                        if (wordstore.ContainsKey(wordstr) == false)
                            wordstore.Add(wordstr, get.showchar().ToString());
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.StackTrace);
                        Console.WriteLine(e.Message);
                    }

				}
				// Searching again from ptr+1 steps past the current record; a negative result from
				// find ends the loop.
				seek_begin=ptr+1;
				ptr=addlist.find("charlist",seek_begin); //预找点
			}

            seek_begin = 0;
            ptr = addlist.find("charlistnum", seek_begin); //预找点
            while (ptr >= 0)
            {
                char_lattice get = new char_lattice();
                if (get.init(addlist.savelist[ptr].con, store))
                {
                    charlistnum.Add(get);
                }
                seek_begin = ptr + 1;
                ptr = addlist.find("charlistnum", seek_begin); //预找点
            }

            seek_begin = 0;
            ptr = addlist.find("charlistchar", seek_begin); //预找点
            while (ptr >= 0)
            {
                char_lattice get = new char_lattice();
                if (get.init(addlist.savelist[ptr].con, store))
                {
                    charlistchar.Add(get);
                }
                seek_begin = ptr + 1;
                ptr = addlist.find("charlistchar", seek_begin); //预找点
            }

            //store会被变成文本存
            seek_begin = 0;
            ptr = addlist.find("findstore", seek_begin); //预找点
            while (ptr >= 0)
            {
                singleresult load = new singleresult();
                if (load.init(addlist.savelist[ptr].con))
                {
                    // Key by the hex text of the lattice; Dictionary.Add throws if two saved
                    // results have the same lattice text.
                    string temp = bytetostr(load.lattice);
                    findstore.Add(temp, load);//存库
                }
                seek_begin = ptr + 1;
                ptr = addlist.find("findstore", seek_begin); //预找点
            }






            // Settings are looked up from index 0, so their position in the buffer does not
            // matter.
            ptr = addlist.find("wordstyle", 0);
            if (ptr == -1)
                returnvalue = false;
            else
            {
                wordstyle = Encoding.GetEncoding(936).GetString(addlist.savelist[ptr].con);
            }

            ptr = addlist.find("wordsize", 0);
            if (ptr == -1)
                returnvalue = false;
            else
            {
                wordsize = BitConverter.ToChar(addlist.savelist[ptr].con, 0);
            }

            ptr = addlist.find("yuzhi", 0);
            // Missing entries here take the same defaults as the field initializers, so a buffer
            // without them still loads and returns true.
            if (ptr == -1)
                yuzhi = 170;
            else
            {
                yuzhi = BitConverter.ToInt32(addlist.savelist[ptr].con, 0);
            }

            ptr = addlist.find("dealwithlongline", 0);
            if (ptr == -1)
                dealwithlongline= 0;
            else
            {
                dealwithlongline = BitConverter.ToInt32(addlist.savelist[ptr].con, 0);
            }

            ptr = addlist.find("minpass", 0);
            if (ptr == -1)
                minpass = 0.7;
            else
            {
                minpass = BitConverter.ToDouble(addlist.savelist[ptr].con, 0);
            }
		  
			return returnvalue;
		}

		/// <summary>
		/// A null read returns false before the library is touched. A failed init returns false and
		/// leaves change true, as clear set it. Only a successful init clears change.
		/// </summary>
		public bool loadfromfile(string filename)
		{
			byte[] temp=dalridor.belnelix_classsave_function.loadtofile(filename);
			if(temp==null)
				return false;
			if(!init(temp))
				return false;
			change=false;
			return true;
		}
        /// <summary>
        /// Same flow as loadfromfile, but reads through the compressed loader.
        /// </summary>
        public bool loadfromfile_Compress(string filename)
        {
            byte[] temp = dalridor.belnelix_classsave_function.loadtofile_Compress(filename);
            if (temp == null)
                return false;
            if (!init(temp))
                return false;
            change = false;
            return true;
        }
		/// <summary>
		/// change is reset only when the write reports success.
		/// </summary>
		public bool savetofile(string filename)
		{
			bool returnvalue=dalridor.belnelix_classsave_function.savetofile(filename,madetobyte());
			if(returnvalue)
				change=false;
			return returnvalue;
		}
        /// <summary>
        /// Compressed counterpart of savetofile; change is reset only on success.
        /// </summary>
        public bool savetofile_Compress(string filename)
        {
            bool returnvalue = dalridor.belnelix_classsave_function.savefile_Compress(filename, madetobyte(), 1);
            if (returnvalue)
                change = false;
            return returnvalue;
        }
      
         //寻找最进行的那个
        public char_lattice findsimilarmethod1(char_lattice findlattice, ref int similarnum, ref double minfloat, pointnumindex numindex, List<char_lattice> personchangechar)
        {
            char_lattice findl = null;

            double temp;
            foreach (char_lattice item in charlist)
            {
                temp = item.similarityface(findlattice, ref similarnum, numindex);
                // A score counts only when it is strictly above the current best, so on a tie the
                // earlier item stays.
                if (temp > minfloat)
                {
                    minfloat = temp;
                    findl = item;
                }
                // Break on a near-exact face score; the items after it are then not compared.
                if (temp > 0.98)
                    break;
            }
            // Example: starting floor 0.5 and face best 0.8 mean this pass runs. A 0.9 here breaks
            // it, and the third charlist pass is skipped because 0.9 is not below 0.85.
            if (minfloat < 0.85)
            {
                foreach (char_lattice item in charlist)
                {
                    temp = item.similaritymalposition(findlattice, ref similarnum, numindex);
                    if (temp > minfloat)
                    {
                        minfloat = temp;
                        findl = item;
                    }
                    if (temp > 0.85)
                        break;
                }

            }
            if (minfloat < 0.85)
            {
                foreach (char_lattice item in charlist)
                {
                    temp = item.similarity_oppositionmalposition(findlattice, ref similarnum, numindex);
                    if (temp > minfloat)
                    {
                        minfloat = temp;
                        findl = item;
                    }
                    if (temp > 0.85)
                        break;
                }
            }

            // The personchangechar face pass always runs, whatever charlist produced. Its looser
            // passes also start from the current best, so they run only while it is below 0.85.
            foreach (char_lattice item in personchangechar)
            {
                temp = item.similarityface(findlattice, ref similarnum, numindex);
                if (temp > minfloat)
                {
                    minfloat = temp;
                    findl = item;
                }
                if (temp > 0.98)
                    break;
            }
            if (minfloat < 0.85)
            {
                foreach (char_lattice item in personchangechar)
                {
                    temp = item.similaritymalposition(findlattice, ref similarnum, numindex);
                    if (temp > minfloat)
                    {
                        minfloat = temp;
                        findl = item;
                    }
                    if (temp > 0.85)
                        break;
                }

            }
            if (minfloat < 0.85)
            {
                foreach (char_lattice item in personchangechar)
                {
                    temp = item.similarity_oppositionmalposition(findlattice, ref similarnum, numindex);
                    if (temp > minfloat)
                    {
                        minfloat = temp;
                        findl = item;
                    }
                    if (temp > 0.85)
                        break;
                }
            }




            return findl;
        }

        //寻找最进行的标点符号,识别数字
        public char_lattice findsimilarnum(char_lattice findlattice, ref int similarnum, pointnumindex numindex, ref double similar)
        {
            // Digits are matched only against charlistnum, starting from a floor of 0.69, so
            // weaker scores return null. Each pass stops above 0.9, and the looser passes run only
            // while the best stays below 0.9. similarnum is handed to every similarity call.
            char_lattice findl = null;
            double minfloat = 0.69;
            double temp;
            foreach (char_lattice item in charlistnum)
            {
                temp = item.similarityface(findlattice, ref similarnum, numindex);
                if (temp > minfloat)
                {
                    minfloat = temp;
                    findl = item;
                }
                if (temp > 0.9)
                    break;
            }
            // Example: a face best of 0.75 is below 0.9, so this pass runs. A 0.92 here breaks it,
            // skips the third pass and adds 0.92 to similar.
            if (minfloat < 0.9)
            {
                foreach (char_lattice item in charlistnum)
                {
                    temp = item.similaritymalposition(findlattice, ref similarnum, numindex);
                    if (temp > minfloat)
                    {
                        minfloat = temp;
                        findl = item;
                    }
                    if (temp > 0.9)
                        break;
                }
            }
            if (minfloat < 0.9)
            {
                foreach (char_lattice item in charlistnum)
                {
                    temp = item.similarity_oppositionmalposition(findlattice, ref similarnum, numindex);
                    if (temp > minfloat)
                    {
                        minfloat = temp;
                        findl = item;
                    }
                    if (temp > 0.9)
                        break;
                }
            }
            // When a match is found its score is added to similar, so callers can total scores
            // over several characters; similar is left as it was when nothing beat 0.69.
            if (findl != null)
            {
                similar += minfloat;
            }
            return findl;
        }
        //寻找最进行的标点符号，识别字母
        public char_lattice findsimilarchar(char_lattice findlattice, ref int similarnum, pointnumindex numindex, ref double similar)
        {
            // Same scheme as findsimilarnum but over the letter sublist, with 0.95 as both the
            // early-stop score and the bar for running the looser passes.
            char_lattice findl = null;
            double minfloat = 0.69;
            double temp;
            foreach (char_lattice item in charlistchar)
            {
                temp = item.similarityface(findlattice, ref similarnum, numindex);
                if (temp > minfloat)
                {
                    minfloat = temp;
                    findl = item;
                }
                if (temp > 0.95)
                    break;
            }
            if (minfloat < 0.95)
            {
                foreach (char_lattice item in charlistchar)
                {
                    temp = item.similaritymalposition(findlattice, ref similarnum, numindex);
                    if (temp > minfloat)
                    {
                        minfloat = temp;
                        findl = item;
                    }
                    if (temp > 0.95)
                        break;
                }
            }
            if (minfloat < 0.95)
            {
                foreach (char_lattice item in charlistchar)
                {
                    temp = item.similarity_oppositionmalposition(findlattice, ref similarnum, numindex);
                    if (temp > minfloat)
                    {
                        minfloat = temp;
                        findl = item;
                    }
                    if (temp > 0.95)
                        break;
                }
            }
            if (findl != null)
            {
                similar += minfloat;
            }
            return findl;
        }

        //添加字符
        public void supplyword(string word_style)
        {
            // Renders the given font style at the current size and threshold into a separate
            // library. Each of its lattices is appended if charlist lacks that character. Only
            // charlist grows, and the direct Add does not set change. The findchar check also
            // removes older duplicates of the character from charlist.
            char_lattice_list newwordwork = new char_lattice_list();
      
            newwordwork.initword(word_style, wordsize, yuzhi);
            foreach (char_lattice item in newwordwork.charlist)
            {
                if (findchar(item.showchar()) != null)
                {

                }
                else charlist.Add(item);
            }
        }
        //制作字符的信息，从图库中拷贝
        public void initword(string style, int size, int in_yuzhi)
        {
            // Stores the settings, then renders every code in three GB2312 ranges using one 32x32
            // bitmap, font and brush. Each glyph is drawn black on white at the top-left and
            // copied out. It is then reduced to a black/white grid and turned into a char_lattice
            // through a shared charstore. Glyphs with no black pixel are dropped. Nothing is
            // cleared first, so calling this on a filled library appends to it.
            wordstyle = style;
            wordsize = size;
            yuzhi = in_yuzhi;

            charstore store = new charstore();
            Bitmap bmp = new Bitmap(32, 32);
            Graphics g = Graphics.FromImage(bmp);

            Font ft = new System.Drawing.Font(wordstyle, wordsize);
            SolidBrush sb = new SolidBrush(Color.Black); //画刷    
            PointF pf = new PointF(0, 0);

            //国标一级字库，先排区16 再天地人
            for (byte i1 = 0xB0; i1 <= 0xF7; i1++)
            {
                // The outer range runs 0xB0 to 0xF7 and the inner range 0xA1 to 0xFE.
                for (byte i2 = 0xa1; i2 < 0xff; i2++)
                {
                    g.Clear(Color.White);//背景色
                    byte[] chars = new byte[2];
                    //清空
                    Array.Clear(chars, 0, 2);
                    chars[0] = i1;
                    chars[1] = i2;
                    // Code page 936 decodes the two bytes into one character; codes that decode to
                    // a space are skipped.
                    string tempstr = Encoding.GetEncoding(936).GetString(chars);
                    if (tempstr == " ")
                        continue;
                    char temp = tempstr[0];
                    if (temp == 20022) //我发现这个字没法显示
                        continue;
                    g.DrawString(tempstr, ft, sb, pf);
                    int len = bmp.Size.Width * bmp.Size.Height;
                    byte[] pixel = new byte[len];
                    Array.Clear(pixel, 0, len);
                    Rectangle rect = new Rectangle(0, 0, bmp.Size.Width, bmp.Size.Height);
                    // Locking as 24bpp gives three bytes per pixel, stored blue, green, red.
                    BitmapData bitmapdata = bmp.LockBits(rect, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    int ptr = 0;
                    int q = bitmapdata.Stride;
                    // r is the padding at the end of each row, since rows are rounded up to a
                    // multiple of 4 bytes. For 32 pixels, 32*3 = 96 is already a multiple, so r is
                    // 0 here.
                    int r = q - bitmapdata.Width * 3;
                    IntPtr ipt = bitmapdata.Scan0;
                    int Scanline = bitmapdata.Stride * bmp.Size.Height;
                    byte[] bytesy = new byte[bitmapdata.Stride * bmp.Size.Height];
                    // Copy the whole locked buffer, padding included, so the pixels can still be
                    // read after UnlockBits.
                    System.Runtime.InteropServices.Marshal.Copy(ipt, bytesy, 0, Scanline);
                    bmp.UnlockBits(bitmapdata);
                    int R, G, B;
                    int pos = 0;
                    for (int k = 0; k < bitmapdata.Height; k++)
                    {
                        for (int j = 0; j < bitmapdata.Width; j++)
                        {
                            B = bytesy[ptr];
                            ptr++;
                            G = bytesy[ptr];
                            ptr++;
                            R = bytesy[ptr];
                            ptr++;
                            // Gray value from the usual luminance weights, then a hard cut at
                            // yuzhi. With yuzhi 170, pixel (200,200,200) gives 200 and turns
                            // white, and (100,100,100) gives 100 and turns black.
                            pixel[pos] = (byte)(0.299 * R + 0.587 * G + 0.114 * B);
                            if (pixel[pos] > yuzhi)
                                pixel[pos] = 255;
                            else pixel[pos] = 0;
                            pos++;
                        }
                        // Skip the row padding so ptr points at the start of the next row.
                        ptr = ptr + r;
                    }
                    //获得在内存中的图样，制作letter
                    char_lattice single = new char_lattice();
                    int dealnum = 0;
                    store.clear();
                    // pixel is indexed as row*32+column, matching the 32-pixel-wide bitmap; store
                    // is given (column, row) for each black pixel.
                    for (int j = 0; j < 32; j++)
                    {
                        for (int x = 0; x < 32; x++)
                        {
                            if (pixel[j * 32 + x] == 0)
                            {
                                store.change_black(x, j);
                                dealnum++;
                            }
                        }
                    }
                    single.putter(store);
                    single.changechar(tempstr[0]);
                    // A blank glyph adds nothing.
                    if (dealnum > 0)
                        addsingle(single);

                }//end of i2
            }//end of i1

            //国标符号区，区1
            for (byte i1 = 0xa1; i1 <= 0xa1; i1++)
            {
                // Symbol row 0xA1 from 0xA2 to 0xFE; some characters are renamed or skipped before
                // the lattice is added.
                for (byte i2 = 0xa2; i2 < 0xff; i2++)
                {
                    g.Clear(Color.White);//背景色
                    byte[] chars = new byte[2];
                    //清空
                    Array.Clear(chars, 0, 2);
                    chars[0] = i1;
                    chars[1] = i2;
                    string tempstr = Encoding.GetEncoding(936).GetString(chars);
                    if (tempstr == " ")
                        continue;
                    g.DrawString(tempstr, ft, sb, pf);
                    int len = bmp.Size.Width * bmp.Size.Height;
                    byte[] pixel = new byte[len];
                    Array.Clear(pixel, 0, len);
                    Rectangle rect = new Rectangle(0, 0, bmp.Size.Width, bmp.Size.Height);
                    BitmapData bitmapdata = bmp.LockBits(rect, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    int ptr = 0;
                    int q = bitmapdata.Stride;
                    int r = q - bitmapdata.Width * 3;
                    IntPtr ipt = bitmapdata.Scan0;
                    int Scanline = bitmapdata.Stride * bmp.Size.Height;
                    byte[] bytesy = new byte[bitmapdata.Stride * bmp.Size.Height];
                    System.Runtime.InteropServices.Marshal.Copy(ipt, bytesy, 0, Scanline);
                    bmp.UnlockBits(bitmapdata);
                    int R, G, B;
                    int pos = 0;
                    for (int k = 0; k < bitmapdata.Height; k++)
                    {
                        for (int j = 0; j < bitmapdata.Width; j++)
                        {
                            B = bytesy[ptr];
                            ptr++;
                            G = bytesy[ptr];
                            ptr++;
                            R = bytesy[ptr];
                            ptr++;
                            pixel[pos] = (byte)(0.299 * R + 0.587 * G + 0.114 * B);
                            if (pixel[pos] > yuzhi)
                                pixel[pos] = 255;
                            else pixel[pos] = 0;
                            pos++;
                        }
                        ptr = ptr + r;
                    }
                    //获得在内存中的图样，制作letter
                    char_lattice single = new char_lattice();
                    int dealnum = 0;
                    store.clear();
                    for (int j = 0; j < 32; j++)
                    {
                        for (int x = 0; x < 32; x++)
                        {
                            if (pixel[j * 32 + x] == 0)
                            {
                                store.change_black(x, j);
                                dealnum++;
                            }
                        }
                    }
                    single.putter(store);
                    // This name is overwritten by changechar(addchar) below; the skipped cases
                    // leave the loop before anything is added.
                    single.changechar(tempstr[0]);

                    char addchar = tempstr[0];
                    if (addchar == '。')
                        addchar = '。';
                    if (addchar == '「' || addchar == '」')
                        continue;
                    // Character code 8212 is stored under '—'; code 8217 and the corner brackets
                    // above are skipped.
                    if (addchar == 8212)
                        addchar = '—';
                    if (addchar == 8217)
                        continue;
                    if (addchar == '，')
                        addchar = '，';




                    single.changechar(addchar);

                    if (dealnum > 0)
                        addsingle(single);

                }//end of i2
            }//end of i1
            //国标符号区，区3
            for (byte i1 = 163; i1 <= 163; i1++)
            {
                // Row 0xA3 from 0xA1 to 0xFD; the letters and digits in it are also placed in the
                // letter and digit sublists.
                for (byte i2 = 161; i2 < 254; i2++)
                {
                    g.Clear(Color.White);//背景色
                    byte[] chars = new byte[2];
                    //清空
                    Array.Clear(chars, 0, 2);
                    chars[0] = i1;
                    chars[1] = i2;
                    string tempstr = Encoding.GetEncoding(936).GetString(chars);
                    if (tempstr == " ")
                        continue;
                    g.DrawString(tempstr, ft, sb, pf);
                    int len = bmp.Size.Width * bmp.Size.Height;
                    byte[] pixel = new byte[len];
                    Array.Clear(pixel, 0, len);
                    Rectangle rect = new Rectangle(0, 0, bmp.Size.Width, bmp.Size.Height);
                    BitmapData bitmapdata = bmp.LockBits(rect, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    int ptr = 0;
                    int q = bitmapdata.Stride;
                    int r = q - bitmapdata.Width * 3;
                    IntPtr ipt = bitmapdata.Scan0;
                    int Scanline = bitmapdata.Stride * bmp.Size.Height;
                    byte[] bytesy = new byte[bitmapdata.Stride * bmp.Size.Height];
                    System.Runtime.InteropServices.Marshal.Copy(ipt, bytesy, 0, Scanline);
                    bmp.UnlockBits(bitmapdata);
                    int R, G, B;
                    int pos = 0;
                    for (int k = 0; k < bitmapdata.Height; k++)
                    {
                        for (int j = 0; j < bitmapdata.Width; j++)
                        {
                            B = bytesy[ptr];
                            ptr++;
                            G = bytesy[ptr];
                            ptr++;
                            R = bytesy[ptr];
                            ptr++;
                            pixel[pos] = (byte)(0.299 * R + 0.587 * G + 0.114 * B);
                            if (pixel[pos] > yuzhi)
                                pixel[pos] = 255;
                            else pixel[pos] = 0;
                            pos++;
                        }
                        ptr = ptr + r;
                    }
                    //获得在内存中的图样，制作letter
                    char_lattice single = new char_lattice();
                    int dealnum = 0;
                    store.clear();
                    for (int j = 0; j < 32; j++)
                    {
                        for (int x = 0; x < 32; x++)
                        {
                            if (pixel[j * 32 + x] == 0)
                            {
                                store.change_black(x, j);
                                dealnum++;
                            }
                        }
                    }
                    single.putter(store);
                    single.changechar(tempstr[0]);

                    //修改为英文标点
                    char addchar = tempstr[0];
                    bool ifnum = false;
                    bool ifchar = false;
                    // Always true in this loop. Byte offsets map onto ASCII letters, e.g. i2 =
                    // 0xC3 gives 'A' + 2 = 'C', and 0xE1 to 0xFA give 'a' to 'z'.
                    if (i1 == 0xa3)
                    {
                        if (i2 >= 0xc1 && i2 <= 0xda)
                        {
                            addchar = (char)('A' + i2 - 0xc1);
                            ifchar = true;
                        }

                        if (i2 >= 0xe1 && i2 <= 0xfa)
                        {
                            ifchar = true;
                            addchar = (char)('a' + i2 - 0xe1);
                        }
                    }

                    // Full-width digits become ASCII digits and are flagged for the digit sublist.
                    if (addchar == '０')
                    {
                        addchar = '0';
                        ifnum = true;
                    }
                    else if (addchar == '１')
                    {
                        addchar = '1';
                        ifnum = true;
                    }

                    else if (addchar == '２')
                    {
                        addchar = '2';
                        ifnum = true;
                    }

                    else if (addchar == '３')
                    {
                        addchar = '3';
                        ifnum = true;
                    }


                    else if (addchar == '４')
                    {
                        addchar = '4';
                        ifnum = true;
                    }

                    else if (addchar == '５')
                    {
                        addchar = '5';
                        ifnum = true;
                    }

                    else if (addchar == '６')
                    {
                        addchar = '6';
                        ifnum = true;
                    }

                    else if (addchar == '７')
                    {
                        addchar = '7';
                        ifnum = true;
                    }

                    else if (addchar == '８')
                    {
                        addchar = '8';
                        ifnum = true;
                    }

                    else if (addchar == '９')
                    {
                        addchar = '9';
                        ifnum = true;
                    }

                    else if (addchar == '，')
                        addchar = '，';
                    else if (addchar == '；')
                        addchar = ';';
                    // This check sits outside the else-if chain; '＿' is stored under '一'.
                    if (addchar == '＿')
                        addchar = '一';

                    single.changechar(addchar);
                    // A glyph reaches any list only if it has black pixels; it then goes into each
                    // sublist it was flagged for above.
                    if (dealnum > 0)
                    {
                        addsingle(single);
                        if (ifnum == true)
                            addnumsingle(single);
                        if (ifchar == true)
                            addcharsingle(single);
                    }

                }//end of i2
            }//end of i1
            // Release the drawing objects once all three ranges are rendered.
            sb.Dispose();
            ft.Dispose();
            g.Dispose();
            bmp.Dispose();
        }
        //获得当前库，改变了的字个数
        public int wordchangenum()
        {
            // Counts the lattices in charlist whose ifchange is above zero; lattices held only in
            // the sublists are not counted.
            int num = 0;
            foreach (char_lattice item in charlist)
            {
                if (item.ifchange > 0)
                {
                    num++;

                }

            }
            return num;

        }

    }
}
