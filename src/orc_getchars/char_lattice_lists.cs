/*
 * Stores sets of character lattice lists and chooses one as the active list for character lookup.
 * It also defines the records for segmented characters, rows of characters, whole pages and single
 * recognition results. Every class saves itself through belnelix_classsave_function. madetobyte
 * adds values under string keys, and init reads them back with find. A key that repeats ("lists",
 * "rowchars", "chars") holds one nested record per entry, and init visits each entry by searching
 * again from one past the previous hit. Strings are stored in code page 936. bestlist starts null,
 * so a load or a setbestlist call must come before getbestsinglechar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace orc_getchars
{
    public class char_lattice_lists
    {
        /// <summary>
        /// Set by loadfromfile_Compress when the loaded file has at least one list, or by either
        /// setbestlist overload. getbestsinglechar uses it without a null check.
        /// </summary>
        public char_lattice_list bestlist = null;

        /// <summary>
        /// Written with every save and compared on load. A file whose stored "mark" is absent or
        /// different is rejected, so changing this value makes previously saved files unloadable.
        /// </summary>
        private string mark = "v5";

        /// <summary>
        /// Assigned only after a load has fully succeeded.
        /// </summary>
        public string fromfilename = "";

        /// <summary>
        /// Order matters here: setbestlist(int) falls back to index 0, and both passes of
        /// setbestlist(List) prefer earlier lists.
        /// </summary>
        public List<char_lattice_list> lists = new List<char_lattice_list>();

        #region 存储相关

        /// <summary>
        /// Each list becomes its own "lists" entry in list order, followed by the mark. Because
        /// init walks the "lists" entries forward, the order survives a reload.
        /// </summary>
        private byte[] madetobyte()
        {
            dalridor.belnelix_classsave_function belnelix_Classsave_Function = new dalridor.belnelix_classsave_function();

            foreach (char_lattice_list a in lists)
                belnelix_Classsave_Function.addsingle("lists", a.madetobyte());
            belnelix_Classsave_Function.addsingle("mark", Encoding.GetEncoding(936).GetBytes(mark));            

            return belnelix_Classsave_Function.makebyte();
        }

        /// <summary>
        /// lists is emptied before anything is checked, so it is also empty when false is returned
        /// for a missing or mismatched mark.
        /// </summary>
        private bool init(byte[] con)
        {
            lists.Clear();

            dalridor.belnelix_classsave_function belnelix_Classsave_Function = new dalridor.belnelix_classsave_function();
            belnelix_Classsave_Function.initfrombyte(con);

            int pos1 = 0;

            int pos = -1;

            pos = belnelix_Classsave_Function.find("mark", pos1);
            if (pos == -1)
                return false;
            // The stored mark bytes are decoded with the same code page used when saving, so the
            // string comparison is like for like.
            string ss = Encoding.GetEncoding(936).GetString(belnelix_Classsave_Function.savelist[pos].con);

            if (mark != ss)
                return false;

            pos = belnelix_Classsave_Function.find("lists", pos1);
            char_lattice_list listtemp;
            // A nested entry whose init returns false is skipped silently, so the loaded count can
            // be lower than the saved count. Searching from pos + 1 visits each entry once and
            // stops when find returns -1.
            while (pos >= 0)
            {
                listtemp = new char_lattice_list();

                if (true == listtemp.init(belnelix_Classsave_Function.savelist[pos].con))
                {
                    lists.Add(listtemp);
                }

                pos1 = pos + 1;
                pos = belnelix_Classsave_Function.find("lists", pos1);

                GC.Collect();
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Appends a list built by initword from the given arguments. bestlist is not changed by
        /// this call.
        /// </summary>
        public void initaddword(string wordstyle, int wordsize, int yuzhi)
        {
            char_lattice_list temp = new char_lattice_list();
            temp.initword(wordstyle, wordsize, yuzhi);
            lists.Add(temp);
        }

        /// <summary>
        /// Fails when the compressed reader returns null or init rejects the data. On success the
        /// first list becomes bestlist.
        /// </summary>
        public bool loadfromfile_Compress(string filename)
        {
            byte[] con = dalridor.belnelix_classsave_function.loadtofile_Compress(filename);
            GC.Collect();
            if (con == null)
                return false;
            if (false == init(con))
                return false;
            con = null;
            GC.Collect();

            // With zero loaded lists, bestlist keeps whatever value it had before.
            if (lists.Count > 0)
                bestlist = lists[0];
            fromfilename = filename;
            return true;
        }      

        /// <summary>
        /// The last argument is passed through to savefile_Compress as given. The result is
        /// whatever that call reports.
        /// </summary>
        public bool savetofile_Compress(string filename)
        {
            return dalridor.belnelix_classsave_function.savefile_Compress(filename, madetobyte(), 1);
        }   
      

        /// <summary>
        /// Looks the character up only in the current bestlist, via findchar. If bestlist is null,
        /// this throws NullReferenceException.
        /// </summary>
        public char_lattice getbestsinglechar(char word)
        {

            return bestlist.findchar(word);
        }

        /// <summary>
        /// An out-of-range pos selects list 0. When lists is empty, lists[0] throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void setbestlist(int pos)
        {
            if (pos < 0 || pos >= lists.Count)
                bestlist = lists[0];
            else
                bestlist = lists[pos];
        }

        /// <summary>
        /// The first pass looks for exact matches. Each test lattice is turned into a key by
        /// bytetostr and looked up in wordstore. The first list where more than half the test chars
        /// match is chosen. Example: with 10 chars, 6 hits gives 12 &gt; 10, so that list is
        /// chosen; 5 hits gives 10, which is not greater than 10, so the search continues.
        /// </summary>
        public bool setbestlist(List<char_lattice> testchars)
        {
            foreach (char_lattice_list list in lists)
            {
                int sucnum = 0;
                foreach (char_lattice ch in testchars)
                {
                    string ss = char_lattice_list.bytetostr(ch.lattice);
                    if (list.wordstore.ContainsKey(ss) == true)
                        sucnum++;
                }
                if (sucnum * 2 > testchars.Count)
                {
                    bestlist = list;
                    return true;
                }
            }

            // The second pass runs only when no list has a majority of exact hits. It scores every
            // list by similarity, and one pointnumindex instance is shared across all lists and
            // chars.
            double bestscale = 0;
            int bestsucnum = 0;
            pointnumindex PointNumIndex = new pointnumindex();
            foreach (char_lattice_list list in lists)
            {
                double perscale = 0;
                int sucnum = 0;
                foreach (char_lattice ch in testchars)
                {
                    // temp enters findsimilarmethod1 at 0.8 by ref. Its final value is added to
                    // the score only when a non-null result comes back.
                    double temp = 0.8;
                    int temppos = 0;
                    if (null != list.findsimilarmethod1(ch, ref temppos, ref temp, PointNumIndex, new List<char_lattice>()))
                    {
                        perscale += temp;
                    }
                    // A char counts as a success when temp ends above 0.8, and this is checked
                    // whether or not a result was returned.
                    if (temp > 0.8)
                        sucnum++;
                }
                // This is the average similarity per test char. With an empty testchars the
                // division yields NaN, which never beats bestscale, so bestlist is left unchanged
                // and the method returns true.
                perscale = perscale / testchars.Count;
                // Strictly greater, so the earlier list wins a tie, and a list averaging 0 is
                // never chosen.
                if (perscale > bestscale)
                {
                    bestscale = perscale;
                    bestlist = list;
                    bestsucnum = sucnum;
                }
            }
            // bestlist has already been switched even when false is returned. Example: with 20
            // chars, bestsucnum 4 gives 16 < 20, so false; bestsucnum 5 gives 20, which is not
            // less than 20, so true.
            if (bestsucnum * 4 < testchars.Count)
                return false;
            return true;
        }
    }

    /// <summary>
    /// Holds the bounding box of one segmented character together with its recognized text and
    /// flags used during line splitting.
    /// </summary>
    public class singlecharposition
    {

        public int beg_height;  //高的最前边
        public int end_height;  //高的最后边
        public int ben_char_w;  //字的最左边
        public int end_char_w;         //字的最右边

        public string findchar;       //字判断是哪个字
        public bool perfect = true;        //目前整句拆分的完美度

        /// <summary>
        /// -1 means no similarity has been recorded. init also restores -1 when the value is
        /// absent.
        /// </summary>
        public double similar_scale = -1;

        public bool notuse = false;        //如何被替代了，this字将不被使用，初始twist_yuyi（）方法会删除



        public bool paragraph_ben = false;     //标记是不开头的 有些开头的字不顶到首行，使用这个标记，这样首行检测的时候可以排除这些字的干扰。判定规则是看字的最前边是不是和其他行差距很大。


        public bool ifchineseword = false; //判定是不是汉字


        public singlecharposition()
        {
            findchar = "";
        }

        /// <summary>
        /// findchar becomes a one-character string. similar_scale, notuse and paragraph_ben keep
        /// their defaults.
        /// </summary>
        public singlecharposition(int h_b, int h_e, int w_b, int w_e, char fchar, bool cutapartperfect)
        {
            beg_height = h_b;
            end_height = h_e;
            ben_char_w = w_b;
            end_char_w = w_e;

            findchar = "" + fchar;

            perfect = cutapartperfect;
        }

        /// <summary>
        /// All four edges are inclusive, with y tested against the height range and x against the
        /// width range. Example: with beg_height 10 and end_height 20, y = 20 is inside and y = 21
        /// is outside.
        /// </summary>
        public bool ifcontainpoint(int x, int y)
        {
            if (y < beg_height || y > end_height)
                return false;
            if (x < ben_char_w || x > end_char_w)
                return false;
            return true;
        }

        #region 存储相关

        /// <summary>
        /// perfect and ifchineseword are not written, so after a save and load they hold their
        /// defaults, true and false.
        /// </summary>
        public byte[] madetobyte()
        {
            dalridor.belnelix_classsave_function belnelix_Classsave_Function = new dalridor.belnelix_classsave_function();
            belnelix_Classsave_Function.addsingle("beg_height", BitConverter.GetBytes(beg_height));
            belnelix_Classsave_Function.addsingle("end_height", BitConverter.GetBytes(end_height));
            belnelix_Classsave_Function.addsingle("ben_char_w", BitConverter.GetBytes(ben_char_w));
            belnelix_Classsave_Function.addsingle("end_char_w", BitConverter.GetBytes(end_char_w));


            belnelix_Classsave_Function.addsingle("findchar", Encoding.GetEncoding(936).GetBytes(findchar));
            belnelix_Classsave_Function.addsingle("similar_scale", BitConverter.GetBytes(similar_scale));
            belnelix_Classsave_Function.addsingle("notuse", BitConverter.GetBytes(notuse));
            belnelix_Classsave_Function.addsingle("paragraph_ben", BitConverter.GetBytes(paragraph_ben));
            return belnelix_Classsave_Function.makebyte();
        }

        /// <summary>
        /// The four box edges and findchar are required: a missing one makes the result false, but
        /// later fields are still read. similar_scale, notuse and paragraph_ben fall back to
        /// defaults. Every find starts at 0, so the first entry of each key is used.
        /// </summary>
        public bool init(byte[] con)
        {
            dalridor.belnelix_classsave_function belnelix_Classsave_Function = new dalridor.belnelix_classsave_function();
            belnelix_Classsave_Function.initfrombyte(con);

            bool returnvalue = true;

            int pos = belnelix_Classsave_Function.find("beg_height", 0);
            if (pos == -1)
                returnvalue = false;
            else
                beg_height = BitConverter.ToInt32(belnelix_Classsave_Function.savelist[pos].con, 0);

            pos = belnelix_Classsave_Function.find("end_height", 0);
            if (pos == -1)
                returnvalue = false;
            else
                end_height = BitConverter.ToInt32(belnelix_Classsave_Function.savelist[pos].con, 0);

            pos = belnelix_Classsave_Function.find("ben_char_w", 0);
            if (pos == -1)
                returnvalue = false;
            else
                ben_char_w = BitConverter.ToInt32(belnelix_Classsave_Function.savelist[pos].con, 0);

            pos = belnelix_Classsave_Function.find("end_char_w", 0);
            if (pos == -1)
                returnvalue = false;
            else
                end_char_w = BitConverter.ToInt32(belnelix_Classsave_Function.savelist[pos].con, 0);

            pos = belnelix_Classsave_Function.find("findchar", 0);
            if (pos == -1)
                returnvalue = false;
            else
                findchar = Encoding.GetEncoding(936).GetString(belnelix_Classsave_Function.savelist[pos].con);

            pos = belnelix_Classsave_Function.find("similar_scale", 0);
            if (pos == -1)
                similar_scale = -1;
            else
                similar_scale = BitConverter.ToDouble(belnelix_Classsave_Function.savelist[pos].con, 0);

            pos = belnelix_Classsave_Function.find("notuse", 0);
            if (pos == -1)
                notuse = false;
            else
                notuse = BitConverter.ToBoolean(belnelix_Classsave_Function.savelist[pos].con, 0);

            pos = belnelix_Classsave_Function.find("paragraph_ben", 0);
            if (pos == -1)
                paragraph_ben = false;
            else
                paragraph_ben = BitConverter.ToBoolean(belnelix_Classsave_Function.savelist[pos].con, 0);
            return returnvalue;
        }
        #endregion
    }

    /// <summary>
    /// Holds one row of segmented characters plus the row's suc value and delrow flag.
    /// </summary>
    public class rowcharslist
    {
        public List<singlecharposition> rowchars;        //一行里的字

        public int suc;            //机会

        public bool delrow;        //删除这个列

        public rowcharslist()
        {
            rowchars = new List<singlecharposition>();
            suc = 0;
            delrow = false;
        }

        /// <summary>
        /// suc is left unchanged. Only the characters and delrow are reset.
        /// </summary>
        public void clear()
        {
            rowchars.Clear();
            delrow = false;
        }

        #region 存储相关

        public byte[] madetobyte()
        {
            dalridor.belnelix_classsave_function belnelix_Classsave_Function = new dalridor.belnelix_classsave_function();

            for (int n = 0; n < rowchars.Count; n++)
                belnelix_Classsave_Function.addsingle("rowchars", rowchars[n].madetobyte());
            belnelix_Classsave_Function.addsingle("suc", BitConverter.GetBytes(suc));
            belnelix_Classsave_Function.addsingle("delrow", BitConverter.GetBytes(delrow));
            return belnelix_Classsave_Function.makebyte();
        }

        /// <summary>
        /// Characters whose own init fails are dropped. A missing suc or delrow makes the result
        /// false, but the characters already read are kept.
        /// </summary>
        public bool init(byte[] con)
        {
            bool returnvalue = true;

            rowchars.Clear();
            dalridor.belnelix_classsave_function belnelix_Classsave_Function = new dalridor.belnelix_classsave_function();
            belnelix_Classsave_Function.initfrombyte(con);

            int n = 0;
            int pos = belnelix_Classsave_Function.find("rowchars", n);
            while (pos >= 0)
            {
                singlecharposition singlecharpositiontemp = new singlecharposition();
                if (true == singlecharpositiontemp.init(belnelix_Classsave_Function.savelist[pos].con))
                {
                    rowchars.Add(singlecharpositiontemp);
                }
                n = pos + 1;
                pos = belnelix_Classsave_Function.find("rowchars", n);
            }

            pos = belnelix_Classsave_Function.find("suc", 0);
            if (pos == -1)
                returnvalue = false;
            else
                suc = BitConverter.ToInt32(belnelix_Classsave_Function.savelist[pos].con, 0);

            pos = belnelix_Classsave_Function.find("delrow", 0);
            if (pos == -1)
                returnvalue = false;
            else
                delrow = BitConverter.ToBoolean(belnelix_Classsave_Function.savelist[pos].con, 0);
            return returnvalue;
        }
        #endregion
    }

    /// <summary>
    /// Holds a page of recognized characters as a list of rows.
    /// </summary>
    public class charslist
    {
        public List<rowcharslist> chars;       //截到的字

        public charslist()
        {
            chars = new List<rowcharslist>();
        }

        public void clear()
        {
            chars.Clear();
        }

        public int show_rownum()
        {
            return chars.Count;
        }

        /// <summary>
        /// row is not range-checked, so an invalid row throws from the list indexer.
        /// </summary>
        public int show_colnum(int row)
        {
            return chars[row].rowchars.Count;
        }


        #region 存储相关

        public byte[] madetobyte()
        {
            dalridor.belnelix_classsave_function belnelix_Classsave_Function = new dalridor.belnelix_classsave_function();

            for (int n = 0; n < chars.Count; n++)
                belnelix_Classsave_Function.addsingle("chars", chars[n].madetobyte());
            return belnelix_Classsave_Function.makebyte();
        }

        /// <summary>
        /// returnvalue is never changed, so true is returned even when rows fail their own init and
        /// are dropped.
        /// </summary>
        public bool init(byte[] con)
        {
            bool returnvalue = true;

            chars.Clear();
            dalridor.belnelix_classsave_function belnelix_Classsave_Function = new dalridor.belnelix_classsave_function();
            belnelix_Classsave_Function.initfrombyte(con);

            int n = 0;
            int pos = belnelix_Classsave_Function.find("chars", n);
            while (pos >= 0)
            {
                rowcharslist rowcharslisttemp = new rowcharslist();
                if (true == rowcharslisttemp.init(belnelix_Classsave_Function.savelist[pos].con))
                {
                    chars.Add(rowcharslisttemp);
                }
                n = pos + 1;
                pos = belnelix_Classsave_Function.find("chars", n);
            }
            return returnvalue;
        }
        #endregion
    }

    /// <summary>
    /// Holds a recognized lattice together with its text, glyph width, similarity and use count.
    /// </summary>
    public class singleresult
    {
        public byte[] lattice = new byte[128];

        public int usenum = 0;           //使用次数

        public string chars = "";          //该字是什么

        public int wordwidth = 0;          //该字的宽度是多少

        public double similarnum = 0;

        /// <summary>
        /// Copies exactly 128 bytes, so the caller's array is not shared. An in_lattice shorter
        /// than 128 bytes makes Array.Copy throw.
        /// </summary>
        public singleresult(byte[] in_lattice, string in_chars, double in_similarnum, int width)
        {
            Array.Copy(in_lattice, lattice, 128);
            chars = in_chars;
            similarnum = in_similarnum;
            wordwidth = width;
        }

        public singleresult()
        {

        }

        #region 存储相关
        public byte[] madetobyte()
        {
            dalridor.belnelix_classsave_function belnelix_Classsave_Function = new dalridor.belnelix_classsave_function();

            belnelix_Classsave_Function.addsingle("lattice", lattice);
            belnelix_Classsave_Function.addsingle("chars", Encoding.GetEncoding(936).GetBytes(chars));
            belnelix_Classsave_Function.addsingle("wordwidth", BitConverter.GetBytes(wordwidth));
            belnelix_Classsave_Function.addsingle("similarnum", BitConverter.GetBytes(similarnum));
            belnelix_Classsave_Function.addsingle("usenum", BitConverter.GetBytes(usenum));
            return belnelix_Classsave_Function.makebyte();
        }

        /// <summary>
        /// lattice, wordwidth and similarnum are required. chars defaults to an empty string and
        /// usenum to 0 when they are absent.
        /// </summary>
        public bool init(byte[] con)
        {
            bool returnvalue = true;

            dalridor.belnelix_classsave_function belnelix_Classsave_Function = new dalridor.belnelix_classsave_function();
            belnelix_Classsave_Function.initfrombyte(con);

            int pos = belnelix_Classsave_Function.find("lattice", 0);
            if (pos == -1)
                returnvalue = false;
            else
            {
                // The lattice is resized to the stored length, so after a load it can differ from
                // the 128 bytes the constructor assumes.
                lattice = new byte[belnelix_Classsave_Function.savelist[pos].con.Length];
                Array.Copy(belnelix_Classsave_Function.savelist[pos].con, lattice, belnelix_Classsave_Function.savelist[pos].con.Length);
            }

            pos = belnelix_Classsave_Function.find("chars", 0);
            if (pos == -1)
                chars = "";
            else
                chars = Encoding.GetEncoding(936).GetString(belnelix_Classsave_Function.savelist[pos].con);

            pos = belnelix_Classsave_Function.find("wordwidth", 0);
            if (pos == -1)
                returnvalue = false;
            else
                wordwidth = BitConverter.ToInt32(belnelix_Classsave_Function.savelist[pos].con, 0);

            pos = belnelix_Classsave_Function.find("similarnum", 0);
            if (pos == -1)
                returnvalue = false;
            else
                similarnum = BitConverter.ToDouble(belnelix_Classsave_Function.savelist[pos].con, 0);


            pos = belnelix_Classsave_Function.find("usenum", 0);
            if (pos == -1)
                usenum = 0;
            else
                usenum = BitConverter.ToInt32(belnelix_Classsave_Function.savelist[pos].con, 0);
            return returnvalue;
        }
        #endregion
    }
}
