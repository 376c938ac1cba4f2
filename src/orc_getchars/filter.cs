/*
 * Keeps a set of leveled words grouped by first character, plus a list of text macros, and applies
 * both to strings. In filterclass.dealwithstr, each character that keys a stored group lets that
 * group's filterlist match one of its words and emit a marked version, while other characters are
 * copied. usemacrolist separately replaces text, or adds a head, a tail or a random insert,
 * following each singlemacro. Every class converts itself to records of
 * belnelix_classsave_function and back, storing nested objects as record content. filterclass
 * saves the whole tree to a gzip file through savefile_Compress.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace orc_getchars
{
    /// <summary>
    /// Holds one word and its level. filter only applies a word whose level is at or below the
    /// level it is asked for.
    /// </summary>
    public class filterdict
    {
        public string dict;
        public int level;
        /// <summary>
        /// Stores dict as code page 936 bytes under "dict" and level as 4 bytes under "level"; init
        /// reads the same signs.
        /// </summary>
        public byte[] madetobyte()
        {
            dalridor.belnelix_classsave_function save1 = new dalridor.belnelix_classsave_function();
            save1.addsingle("dict", System.Text.Encoding.GetEncoding(936).GetBytes(dict));
            save1.addsingle("level", BitConverter.GetBytes(level));
            return save1.makebyte();
        }
        /// <summary>
        /// Returns false if either record is missing, but still fills in whatever was found. A
        /// "level" record shorter than 4 bytes makes ToInt32 throw.
        /// </summary>
        public bool init(byte[] con)
        {
            bool ret = true;
            dalridor.belnelix_classsave_function save1 = new dalridor.belnelix_classsave_function();
            save1.initfrombyte(con);
            int f1 = save1.find("dict", 0);
            if (f1 == -1)
            {
                ret = false;
            }
            else
            {
                dict = System.Text.Encoding.GetEncoding(936).GetString(save1.savelist[f1].con);
            }
            f1 = save1.find("level", 0);
            if (f1 == -1)
            {
                ret = false;
            }
            else
            {
                level = System.BitConverter.ToInt32(save1.savelist[f1].con, 0);
            }
            return ret;
        }
    }
    /// <summary>
    /// Holds every word that starts with firstchar, in insertion order, which is also the order in
    /// which filter tries them.
    /// </summary>
    public class filterlist
    {
        public char firstchar;
        public List<filterdict> list = new List<filterdict>();
        public filterlist(char first)
        {
            firstchar = first;
        }
        /// <summary>
        /// Writes one "firstchar" record and one nested "list" record per word, so repeated signs
        /// are expected; init walks them with find.
        /// </summary>
        public byte[] madetobyte()
        {
            dalridor.belnelix_classsave_function save1 = new dalridor.belnelix_classsave_function();
            save1.addsingle("firstchar", System.Text.Encoding.GetEncoding(936).GetBytes(firstchar.ToString()));
            for (int i = 0; i < list.Count; i++)
            {
                save1.addsingle("list", list[i].madetobyte());
            }
            return save1.makebyte();
        }
        /// <summary>
        /// Clears the words, reads firstchar, then collects every "list" record by restarting find
        /// one past each hit. A word whose own init fails is dropped, while ret stays true. An
        /// empty firstchar record makes the [0] index throw.
        /// </summary>
        public bool init(byte[] con)
        {
            bool ret = true;
            list.Clear();
            dalridor.belnelix_classsave_function save1 = new dalridor.belnelix_classsave_function();
            save1.initfrombyte(con);
            int f1 = save1.find("firstchar", 0);
            if (f1 == -1)
            {
                ret = false;
            }
            else
            {
                firstchar = System.Text.Encoding.GetEncoding(936).GetString(save1.savelist[f1].con)[0];
            }
            int f2 = 0;
            f1 = save1.find("list", f2);
            while (f1 >= 0)
            {
                filterdict temp = new filterdict();
                if (temp.init(save1.savelist[f1].con))
                {
                    list.Add(temp);
                }
                f2 = f1 + 1;
                f1 = save1.find("list", f2);
            }
            return ret;
        }
        /// <summary>
        /// Rejects an exact duplicate of str by returning false; the level of an existing entry is
        /// left unchanged.
        /// </summary>
        public bool add(string str, int level)
        {
            foreach (filterdict d in list)
            {
                if (d.dict == str)
                {
                    return false;
                }
            }
            filterdict fd = new filterdict();
            fd.dict = str;
            fd.level = level;
            list.Add(fd);
            return true;
        }
        /// <summary>
        /// Checks whether compare occurs in str at finger, comparing char by char. Example: str
        /// "abcd", finger 2, compare "cde" fails the bounds test because 2+3 &gt; 4. An empty
        /// compare always matches.
        /// </summary>
        public static bool comparesame(string str, int finger, string compare)
        {
            if (finger + compare.Length > str.Length)
                return false;
            foreach (char c in compare)
            {
                if (c != str[finger])
                {
                    return false;
                }
                finger++;
            }
            return true;
        }
        /// <summary>
        /// Tries words in list order and takes the first one at finger whose level is not above
        /// level, which is not always the longest. A one-char word is replaced wholly by addstr. A
        /// longer word gets addstr inserted after its first char, so "abc" with "*" becomes "a*bc".
        /// Preview wraps the output in green markup and appends the word in red parentheses.
        /// Returns how many chars were consumed: the word length, or 1 when nothing matched and the
        /// char is copied.
        /// </summary>
        public int filter(string str, int finger, int level, string addstr, ref StringBuilder ret, bool perview)
        {
            foreach (filterdict d in list)
            {
                if (d.level > level)
                    continue;
                if (comparesame(str, finger, d.dict))
                {
                    if (d.dict.Length == 1)
                    {
                        if (perview)
                        {
                            ret.AppendFormat("<font color=\"green\">{0}</font>", addstr);
                        }
                        else
                        {
                            ret.Append(addstr);
                        }
                    }
                    else
                    {
                        if (perview)
                        {
                            ret.AppendFormat("<font color=\"green\">{0}</font>", d.dict.Insert(1, addstr));
                        }
                        else
                        {
                            ret.Append(d.dict.Insert(1, addstr));
                        }
                    }
                    if (perview)
                    {
                        ret.AppendFormat("<font color=\"red\">({0})</font>", d.dict);
                    }
                    // The caller advances by this length, so matched characters are not scanned
                    // again.
                    return d.dict.Length;
                }
            }
            ret.Append(str[finger]);
            return 1;
        }
    }
    public class filterclass
    {
        /// <summary>
        /// Maps each first char to its word group, so dealwithstr consults only the group for the
        /// current char.
        /// </summary>
        public Dictionary<char, filterlist> filter_list = new Dictionary<char, filterlist>();
        public List<singlemacro> macrolist = new List<singlemacro>();
        /// <summary>
        /// Writes one "filter_list" record per group and one "macrolist" record per macro, each
        /// holding the nested object's own bytes.
        /// </summary>
        public byte[] madetobyte()
        {
            dalridor.belnelix_classsave_function save1 = new dalridor.belnelix_classsave_function();
            foreach (KeyValuePair<char, filterlist> k in filter_list)
            {
                save1.addsingle("filter_list", k.Value.madetobyte());
            }
            foreach (singlemacro s in macrolist)
            {
                save1.addsingle("macrolist", s.madetobyte());
            }
            return save1.makebyte();
        }
        /// <summary>
        /// Clears both collections and rebuilds them from repeated records, skipping groups or
        /// macros whose init fails. Two groups with the same firstchar make Dictionary.Add throw.
        /// Always returns true.
        /// </summary>
        public bool init(byte[] con)
        {
            bool ret = true;
            filter_list.Clear();
            dalridor.belnelix_classsave_function save1 = new dalridor.belnelix_classsave_function();
            save1.initfrombyte(con);
            int f2 = 0;
            int f1 = save1.find("filter_list", f2);
            while (f1 >= 0)
            {
                // 'a' is only a placeholder; init overwrites firstchar from the record.
                filterlist temp = new filterlist('a');
                if (temp.init(save1.savelist[f1].con))
                {
                    filter_list.Add(temp.firstchar, temp);
                }
                f2 = f1 + 1;
                f1 = save1.find("filter_list", f2);
            }
            macrolist.Clear();
            f2 = 0;
            f1 = save1.find("macrolist", f2);
            while (f1 >= 0)
            {
                singlemacro temp = new singlemacro();
                if (temp.init(save1.savelist[f1].con))
                {
                    macrolist.Add(temp);
                }
                f2 = f1 + 1;
                f1 = save1.find("macrolist", f2);
            }
            return ret;
        }
        /// <summary>
        /// Returns false only when the file can't be loaded or fails its check; the result of init
        /// is not looked at.
        /// </summary>
        public bool loadfromfile_Compress(string filename)
        {
            byte[] con = dalridor.belnelix_classsave_function.loadtofile_Compress(filename);
            if (con == null)
                return false;
            this.init(con);
            return true;
        }
        public bool savetofile_Compress(string filename)
        {
            // Style 1 gzips the data and keeps the SHA-256 prefix check.
            return dalridor.belnelix_classsave_function.savefile_Compress(filename, madetobyte(), 1);
        }
        public int gettotalnum()
        {
            int ret = 0;
            foreach (KeyValuePair<char, filterlist> k in filter_list)
            {
                ret += k.Value.list.Count;
            }
            return ret;
        }
        /// <summary>
        /// Adds str to the group for its first char, creating the group if it doesn't exist.
        /// Returns false for an empty string or for a duplicate in an existing group.
        /// </summary>
        public bool addsingleword(string str, int level)
        {
            if (str.Length < 1)
                return false;
            char firstchar = str[0];
            if (filter_list.ContainsKey(firstchar))
            {
                return filter_list[firstchar].add(str, level);
            }
            else
            {
                filterlist list1 = new filterlist(firstchar);
                // A new group starts empty, so this add cannot hit a duplicate.
                list1.add(str, level);
                filter_list.Add(list1.firstchar, list1);
                return true;
            }
        }
        /// <summary>
        /// Walks str once. At a char that keys a group, that group's filter appends either a marked
        /// word or the char itself and returns how far to advance; any other char is copied.
        /// Example: word "ab" at level 0, level 1 and addstr "*" turn "xaby" into "xa*by". Any
        /// exception shows a message box and returns str unchanged.
        /// </summary>
        public string dealwithstr(string str, int level, string addstr, bool preview)
        {
            try
            {
                StringBuilder ret = new StringBuilder(10240);
                int finger = 0;
                int len = str.Length;
                while (finger < len)
                {
                    if (filter_list.ContainsKey(str[finger]))
                    {
                        filterlist cen = filter_list[str[finger]];
                        finger += cen.filter(str, finger, level, addstr, ref ret, preview);
                    }
                    else
                    {
                        ret.Append(str[finger]);
                        finger++;
                    }
                }
                return ret.ToString();
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("过滤敏感词出错!");
                return str;
            }
        }
        /// <summary>
        /// Looks only in the group for str's first char and returns the entry whose word equals str
        /// exactly, or null.
        /// </summary>
        public filterdict find(string str)
        {
            if (str.Length < 1)
                return null;
            char firstchar = str[0];
            if (filter_list.ContainsKey(firstchar))
            {
                foreach (filterdict d in filter_list[firstchar].list)
                {
                    if (d.dict == str)
                        return d;
                }
                return null;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Removes the first word equal to str from its group. Returning right after Remove keeps
        /// the foreach from going on over a changed list, which would throw. A group left empty
        /// stays in filter_list.
        /// </summary>
        public void del(string str)
        {
            if (str.Length < 1)
                return;
            char firstchar = str[0];
            if (filter_list.ContainsKey(firstchar))
            {
                foreach (filterdict d in filter_list[firstchar].list)
                {
                    if (d.dict == str)
                    {
                        filter_list[firstchar].list.Remove(d);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Counts non-overlapping occurrences of find in con, moving past each hit. Example: "aaaa"
        /// with "aa" finds positions 0 and 2, giving 2. The loop stops once the count passes 10, so
        /// results are at most 11.
        /// </summary>
        public int containnum(string con, string find)
        {
            int ret = 0;
            int ben = 0;
            int temp1 = 0;
            while (true)
            {
                temp1 = con.IndexOf(find, ben);
                if (temp1 == -1)
                    break;
                ben = temp1 + find.Length;
                ret++;
                if (ret > 10)
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Applies macros in list order, each to the result of the previous one, so in preview
        /// later macros also search text that already holds inserted markup. Style 0 replaces every
        /// occurrence of findstr. The other styles run when findstr is empty or its capped count
        /// reaches containnum. Style 1 then prepends the text, style 2 appends it and style 3
        /// inserts it at a random point.
        /// </summary>
        public string usemacrolist(string ret,bool preview)
        {
            foreach (singlemacro m in macrolist)
            {
                if (m.style == 0)
                {
                    if (preview)
                    {
                        ret = ret.Replace(m.findstr, string.Format("<font color=\"green\">{0}</font><font color=\"red\">({1})</font>", m.replace, m.findstr));
                    }
                    else
                    {
                        ret = ret.Replace(m.findstr, m.replace);
                    }
                }
                else
                {
                    bool process = false;
                    if (m.findstr == "")
                        process = true;
                    else
                    {
                        int containnum1 = containnum(ret, m.findstr);
                        if (containnum1 >= m.containnum)
                        {
                            process = true;
                        }
                    }
                    if (process)
                    {
                        try
                        {
                            string replace = m.replace;
                            // A replacement starting with %file% names a file whose text is used
                            // instead; a missing file shows a message and skips this macro. The
                            // text is decoded as UTF-8 when IsUTF8 returns 1, otherwise with code
                            // page 936, and two full-width spaces are put before each CRLF.
                            if (replace.StartsWith("%file%"))
                            {
                                string filename = replace.Remove(0, 6);
                                if (!System.IO.File.Exists(filename))
                                {
                                    System.Windows.Forms.MessageBox.Show("文件不存在" + filename);
                                    continue;
                                }
                                byte[] con1 = dalridor.belnelix_file_operate.readfile(filename);
                                if (dalridor.belnelix_encode.IsUTF8(con1, con1.Length) == 1)
                                {
                                    replace = System.Text.Encoding.UTF8.GetString(dalridor.belnelix_file_operate.readfile(filename));
                                }
                                else
                                {
                                    replace = System.Text.Encoding.GetEncoding(936).GetString(dalridor.belnelix_file_operate.readfile(filename));
                                }
                                replace = replace.Replace("\r\n", "　　\r\n");
                            }
                            if (m.style == 1)
                            {
                                if (preview)
                                {
                                    ret = ret.Insert(0, string.Format("<font color=\"green\">{0}</font>", replace + "　　\r\n"));
                                }
                                else
                                    ret = ret.Insert(0, replace + "　　\r\n");
                            }
                            else if (m.style == 2)
                            {
                                if (preview)
                                {
                                    ret += string.Format("<font color=\"green\">{0}</font>", "　　\r\n" + replace);
                                }
                                else
                                    ret += "　　\r\n" + replace;
                            }
                            else if (m.style == 3)
                            {
                                // The insert point is half the length plus 0 to 199; if that
                                // reaches the end, half the length is used. Example: length 100
                                // with a draw of 70 gives 120, so 50 is used.
                                System.Random r = new Random(DateTime.Now.Millisecond);
                                int i = r.Next(200);
                                i = ret.Length / 2 + i;
                                if (i >= ret.Length)
                                {
                                    i = ret.Length / 2;
                                }
                                if (preview)
                                {
                                    ret = ret.Insert(i, string.Format("<font color=\"green\">{0}</font>", replace));
                                }
                                else
                                    ret = ret.Insert(i, replace);
                            }
                        }
                        catch
                        {
                            // A failure while reading or inserting skips only this macro.
                            continue;
                        }
                    }
                }
            }
            return ret;
        }
    }
    /// <summary>
    /// Holds one text rule for usemacrolist. style selects the action as noted on its field,
    /// findstr and containnum gate styles 1 to 3, and replace is either literal text or a %file%
    /// reference.
    /// </summary>
    public class singlemacro
    {
        public int style = 0; //0:替换action =>  1:添加头文本action =>  2:添加尾文本action =>  3: 随机添加
        public string findstr = "";
        public int containnum = 0; //添加是限制文本查找数
        public string replace = "";
        /// <summary>
        /// Writes replace, findstr, style and containnum as records, with strings in code page 936
        /// and ints as 4 bytes.
        /// </summary>
        public byte[] madetobyte()
        {
            dalridor.belnelix_classsave_function save1 = new dalridor.belnelix_classsave_function();
            save1.addsingle("replace", System.Text.Encoding.GetEncoding(936).GetBytes(replace));
            save1.addsingle("findstr", System.Text.Encoding.GetEncoding(936).GetBytes(findstr));
            save1.addsingle("style", BitConverter.GetBytes(style));
            save1.addsingle("containnum", BitConverter.GetBytes(containnum));
            return save1.makebyte();
        }
        /// <summary>
        /// A missing findstr becomes empty without failing. A missing replace, style or containnum
        /// makes it return false, while the other fields are still read.
        /// </summary>
        public bool init(byte[] con)
        {
            bool ret = true;
            dalridor.belnelix_classsave_function save1 = new dalridor.belnelix_classsave_function();
            save1.initfrombyte(con);
            int f1 = save1.find("replace", 0);
            if (f1 == -1)
            {
                ret = false;
            }
            else
            {
                replace = System.Text.Encoding.GetEncoding(936).GetString(save1.savelist[f1].con);
            }
            f1 = save1.find("findstr", 0);
            if (f1 == -1)
            {
                findstr = "";
            }
            else
            {
                findstr = System.Text.Encoding.GetEncoding(936).GetString(save1.savelist[f1].con);
            }
            f1 = save1.find("style", 0);
            if (f1 == -1)
            {
                ret = false;
            }
            else
            {
                style = System.BitConverter.ToInt32(save1.savelist[f1].con, 0);
            }
            f1 = save1.find("containnum", 0);
            if (f1 == -1)
            {
                ret = false;
            }
            else
            {
                containnum = System.BitConverter.ToInt32(save1.savelist[f1].con, 0);
            }
            return ret;
        }
        /// <summary>
        /// Builds a one-line description for display according to style. For styles 1 to 3 with a
        /// findstr, a %file% replace is shown as its file name. An unknown style gives a fixed
        /// invalid-definition text.
        /// </summary>
        public string showinfo()
        {
            StringBuilder ret = new StringBuilder();
            switch (style)
            {
                case 0:
                    ret.AppendFormat("替换操作：\"{0}\" -> \"{1}\"", findstr, replace);
                    break;
                case 1:
                    if (findstr == "")
                    {
                        ret.AppendFormat("添加头：输出头部添加{0}", replace);
                    }
                    else
                    {
                        ret.AppendFormat("包含则添加头：包含\"{0}\" {1}次,输出头部添加", findstr, containnum);
                        if (replace.IndexOf("%file%") == 0)
                        {
                            ret.AppendFormat("文件\"{0}\"", replace.Remove(0, 6));
                        }
                        else
                        {
                            ret.AppendFormat("\"{0}\"", replace);
                        }
                    }
                    break;
                case 2:
                    if (findstr == "")
                    {
                        ret.AppendFormat("添加尾：输出尾部添加{0}", replace);
                    }
                    else
                    {
                        ret.AppendFormat("包含则添加尾：包含\"{0}\" {1}次,输出尾部添加", findstr, containnum);
                        if (replace.IndexOf("%file%") == 0)
                        {
                            ret.AppendFormat("文件\"{0}\"", replace.Remove(0, 6));
                        }
                        else
                        {
                            ret.AppendFormat("\"{0}\"", replace);
                        }
                    }
                    break;
                case 3:
                    if (findstr == "")
                    {
                        ret.AppendFormat("随机添加：输出随机添加{0}", replace);
                    }
                    else
                    {
                        ret.AppendFormat("包含则随机添加：包含\"{0}\" {1}次,输出随机添加", findstr, containnum);
                        if (replace.IndexOf("%file%") == 0)
                        {
                            ret.AppendFormat("文件\"{0}\"", replace.Remove(0, 6));
                        }
                        else
                        {
                            ret.AppendFormat("\"{0}\"", replace);
                        }
                    }
                    break;
                default:
                    ret.Append("无效定义");
                    break;
            }
            return ret.ToString();
        }
    }
}
