/*
 * Runs a configurable extraction over web pages: a distillcontent holds an ordered list of
 * catchsinglecon steps, each a capture gather followed by a processing gather, and applies them to
 * the decoded page text. Each step's returned offset becomes the start position for the next step.
 * Pages come from a URL-keyed htmlcontentlist cache or are downloaded. When further pages are
 * enabled, a third gather yields tab-separated follow-up URLs, and their results are appended to
 * the last step. A multicatchsift records the URLs visited during one fetch. Rules, cached pages
 * and saved histories all serialize through belnelix_classsave_function as named byte entries,
 * with text in code page 936.
 */
namespace dalridor
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    /// <summary>
    /// One named extraction step: catchrule cuts a span out of the page and dealwithrule reworks
    /// that span. result holds the outcome and checkresult says whether it passed the length and
    /// character checks.
    /// </summary>
    public class catchsinglecon
    {
        public operate_gather catchrule;
        public operate_gather dealwithrule;
        /// <summary>
        /// Name used by showcatchlist to look the step up; it is saved and restored with the rule.
        /// </summary>
        public string sign;
        /// <summary>
        /// Upper bound on the count of non-ASCII characters in result; -1 means there is no upper
        /// bound.
        /// </summary>
        public int maxlen;
        /// <summary>
        /// Lower bound on that same count; a result containing an image tag passes it regardless.
        /// </summary>
        public int minlen;
        public string result;
        /// <summary>
        /// Set by the catch methods to say whether the latest result passed the checks.
        /// </summary>
        public bool checkresult;

        /// <summary>
        /// Runs capture from offset ben, then runs processing on the captured text from offset 0,
        /// replacing any earlier result. It returns the capture gather's con_offset whatever the
        /// outcome; getcontent uses a positive value as the start for the next step.
        /// </summary>
        public int catchanddealwith(string con, int ben, byte[] parenturl, bool ifchangetime)
        {
            // Reset first so that a failed capture leaves an empty result rather than the previous
            // page's.
            this.result = "";
            this.checkresult = false;
            ret_stringoperate operate = this.catchrule.operaterun(con, ben, parenturl, ifchangetime);
            // A ret of 0 means nothing was captured; processing is then skipped and result stays
            // empty.
            if (operate.ret != 0)
            {
                ret_stringoperate operate2 = this.dealwithrule.operaterun(operate.result, 0, parenturl, ifchangetime);
                this.result = operate2.result;
            }
            // Counts characters above 127, not bytes; for example, three Chinese characters plus
            // ten ASCII letters give 3.
            int num = statisticsgb2312(this.result);
            bool flag = false;
            // An image tag makes the result acceptable even when it falls below minlen.
            if (this.result.IndexOf("<img src=\"") >= 0)
            {
                flag = true;
            }
            // Example: with minlen 10, maxlen 3 and five non-ASCII characters plus an image tag,
            // minlen is bypassed, but 5 > 3 leaves checkresult false.
            if ((num >= this.minlen) || flag)
            {
                if ((this.maxlen == -1) || (num <= this.maxlen))
                {
                    this.checkresult = true;
                }
                // This check can veto a length pass, but it is only reached when the minlen test
                // or the image test succeeded.
                if (!belnelix_encode.IsChineseLetter(this.result))
                {
                    this.checkresult = false;
                }
            }
            return operate.con_offset;
        }

        /// <summary>
        /// Applies the same checks as catchanddealwith, but appends the processed text to the
        /// existing result, so the checks judge the text gathered across all pages so far. result
        /// is not reset here, so a fresh catchanddealwith has to start the sequence.
        /// </summary>
        public int catchanddealwith_addresult(string con, int ben, byte[] parenturl, bool ifchangetime)
        {
            this.checkresult = false;
            ret_stringoperate operate = this.catchrule.operaterun(con, ben, parenturl, ifchangetime);
            if (operate.ret != 0)
            {
                ret_stringoperate operate2 = this.dealwithrule.operaterun(operate.result, 0, parenturl, ifchangetime);
                this.result = this.result + operate2.result;
            }
            else
            {
                // A failed capture returns early and leaves result unchanged from the earlier
                // pages.
                this.checkresult = false;
                return operate.con_offset;
            }
            int num = statisticsgb2312(this.result);
            bool flag = false;
            if (this.result.IndexOf("<img src=\"") >= 0)
            {
                flag = true;
            }
            if ((num >= this.minlen) || flag)
            {
                if ((this.maxlen == -1) || (num <= this.maxlen))
                {
                    this.checkresult = true;
                }
                if (!belnelix_encode.IsChineseLetter(this.result))
                {
                    this.checkresult = false;
                }
            }
            return operate.con_offset;
        }

        /// <summary>
        /// Registers the URL with both gathers; showbingurl later collects the entries from both.
        /// </summary>
        public void addbingingurl(string url)
        {
            this.catchrule.addbingingurl(url);
            this.dealwithrule.addbingingurl(url);
        }

        /// <summary>
        /// Appends one more operation with fixed start and end marker strings to the capture
        /// gather; the first argument 0x80 is passed to operate_single as is.
        /// </summary>
        public void addcatchrule()
        {
            operate_single single2 = new operate_single(0x80, Encoding.GetEncoding(936).GetBytes("<截取开始>"), Encoding.GetEncoding(936).GetBytes("</截取结束>"));
            this.catchrule.add_operate(single2);
        }

        /// <summary>
        /// Works like addcatchrule, but adds its marker pair to the processing gather with first
        /// argument 1.
        /// </summary>
        public void adddealwithrule()
        {
            operate_single single2 = new operate_single(1, Encoding.GetEncoding(936).GetBytes("<处理开始>"), Encoding.GetEncoding(936).GetBytes("</处理结束>"));
            this.dealwithrule.add_operate(single2);
        }

        public bool check_catchrule(string prefix, string prostfix, int position)
        {
            return this.catchrule.checksame(prefix, prostfix, position);
        }

        public bool check_dealwithrule(string prefix, string prostfix, int position)
        {
            return this.dealwithrule.checksame(prefix, prostfix, position);
        }

        /// <summary>
        /// Starts with empty gathers, an empty result, maxlen -1 and minlen 0, so the length checks
        /// always pass until limits are set.
        /// </summary>
        public catchsinglecon(string s)
        {
            this.catchrule = new operate_gather(2);
            this.dealwithrule = new operate_gather(1);
            this.sign = s;
            this.result = "";
            this.maxlen = -1;
            this.minlen = 0;
        }

        /// <summary>
        /// Writes five named entries. The integers use BitConverter's machine byte order, which
        /// init reads back with ToInt32. result and checkresult are not saved.
        /// </summary>
        public byte[] madetobyte()
        {
            belnelix_classsave_function function = new belnelix_classsave_function();
            function.addsingle("catchrule", this.catchrule.madetobyte());
            function.addsingle("dealwithrule", this.dealwithrule.madetobyte());
            function.addsingle("sign", Encoding.GetEncoding(936).GetBytes(this.sign));
            function.addsingle("maxlen", BitConverter.GetBytes(this.maxlen));
            function.addsingle("minlen", BitConverter.GetBytes(this.minlen));
            return function.makebyte();
        }

        /// <summary>
        /// Restores each field by name from the first matching entry. A missing field gets its
        /// default and makes the return value false, but the remaining fields are still loaded.
        /// </summary>
        public bool init(byte[] con)
        {
            belnelix_classsave_function function = new belnelix_classsave_function();
            function.initfrombyte(con);
            bool flag = true;
            int num = function.find("catchrule", 0);
            if (num == -1)
            {
                this.catchrule.clear();
                flag = false;
            }
            else
            {
                this.catchrule.init(function.savelist[num].con);
            }
            num = function.find("dealwithrule", 0);
            if (num == -1)
            {
                this.dealwithrule.clear();
                flag = false;
            }
            else
            {
                this.dealwithrule.init(function.savelist[num].con);
            }
            num = function.find("maxlen", 0);
            if (num == -1)
            {
                this.maxlen = -1;
                flag = false;
            }
            else
            {
                this.maxlen = BitConverter.ToInt32(function.savelist[num].con, 0);
            }
            num = function.find("minlen", 0);
            if (num == -1)
            {
                this.minlen = 0;
                flag = false;
            }
            else
            {
                this.minlen = BitConverter.ToInt32(function.savelist[num].con, 0);
            }
            num = function.find("sign", 0);
            if (num == -1)
            {
                // A missing sign becomes a fixed placeholder string, so a lookup by the saved name
                // will not find this step.
                this.sign = "出错";
                flag = false;
            }
            else
            {
                this.sign = Encoding.GetEncoding(936).GetString(function.savelist[num].con);
            }
            return flag;
        }

        public void showbingurl(bingurllist lists)
        {
            this.catchrule.showbingurl(lists);
            this.dealwithrule.showbingurl(lists);
        }

        /// <summary>
        /// Counts every char above 127, meaning anything outside ASCII, not only GB2312 characters;
        /// an empty string gives 0.
        /// </summary>
        public static int statisticsgb2312(string con)
        {
            int num = 0;
            foreach (char ch in con)
            {
                if (ch > 127)
                {
                    num++;
                }
            }
            return num;
        }

        /// <summary>
        /// Escapes the result for a single-quoted literal. Backslashes are doubled before quotes
        /// are escaped; otherwise the backslash added before each quote would itself be doubled.
        /// Example: a'b\ becomes a\'b\\.
        /// </summary>
        public string show_result_tomqsql()
        {
            string str = this.result.Replace(@"\", @"\\");
            return str.Replace("'", @"\'");
        }
    }

    /// <summary>
    /// A complete rule set: ordered catchsinglecon steps, a decoding mode and a gather for
    /// follow-up page URLs. It also holds the page cache and the downloader used to fetch pages.
    /// </summary>
    public class distillcontent
    {
        /// <summary>
        /// Sample page URL, stored and restored with the rule.
        /// </summary>
        public string exampleurl;
        /// <summary>
        /// Order matters here: each step starts where the previous positive offset left off, and
        /// multi-page results go to the last step.
        /// </summary>
        public List<catchsinglecon> catchlist;
        /// <summary>
        /// Page cache keyed by the requested URL; loadhissave can make it shared with a
        /// his_url_save.
        /// </summary>
        public htmlcontentlist htmltemp;
        private belnelix_http httpdown;
        /// <summary>
        /// Only the value 1 enables following further pages.
        /// </summary>
        public int multirun;
        public operate_gather multigather;
        /// <summary>
        /// Decoding mode: 0 always uses code page 936; 1 uses UTF-8 if IsUTF8 returns 1; 2 uses
        /// UTF-8 if a meta charset=utf-8 tag is present; any other value always uses UTF-8.
        /// </summary>
        public int char_utf8;
        public string rulename;
        public string loadfrom;
        public string inherit;
        /// <summary>
        /// Dirty flag: set by setfistposion and cleared by loading and saving.
        /// </summary>
        public bool changerule;
        /// <summary>
        /// Formatted with the current culture, so the stored text depends on the machine that wrote
        /// it.
        /// </summary>
        public string lastupdatetime = Convert.ToDateTime("1970-1-1").ToString();
        public bool ifchangetime = true;
        public static string editionstring = "版本为20110906";
        public bingurllist bingurllists = new bingurllist();
        /// <summary>
        /// URLs visited during one getcontent(url) call; it is reset at the start of each call.
        /// </summary>
        public multicatchsift urlhash = new multicatchsift();

        public void addbingurl(string url)
        {
            foreach (catchsinglecon catchcon in this.catchlist)
            {
                catchcon.addbingingurl(url);
            }
        }

        /// <summary>
        /// Clears bingurllists and rebuilds it from scratch, so repeated calls do not pile up old
        /// entries.
        /// </summary>
        public void showbingurl()
        {
            this.bingurllists.list.Clear();
            foreach (catchsinglecon catchcon in this.catchlist)
            {
                catchcon.showbingurl(this.bingurllists);
            }
        }

        /// <summary>
        /// Appends a step with a fixed default sign. Its processing gather gets five start/end
        /// marker pairs: angle brackets, HTML comments, and option, style and script elements. The
        /// step also gets the default capture markers.
        /// </summary>
        public void addcatchlist()
        {
            catchsinglecon item = new catchsinglecon("默认");
            operate_single single2 = new operate_single(1, Encoding.GetEncoding(936).GetBytes("<"), Encoding.GetEncoding(936).GetBytes(">"));
            item.dealwithrule.add_operate(single2);
            single2 = new operate_single(1, Encoding.GetEncoding(936).GetBytes("<!--"), Encoding.GetEncoding(936).GetBytes("-->"));
            item.dealwithrule.add_operate(single2);
            single2 = new operate_single(1, Encoding.GetEncoding(936).GetBytes("<option"), Encoding.GetEncoding(936).GetBytes("</option>"));
            item.dealwithrule.add_operate(single2);
            single2 = new operate_single(1, Encoding.GetEncoding(936).GetBytes("<style"), Encoding.GetEncoding(936).GetBytes("</style>"));
            item.dealwithrule.add_operate(single2);
            single2 = new operate_single(1, Encoding.GetEncoding(936).GetBytes("<script"), Encoding.GetEncoding(936).GetBytes("</script>"));
            item.dealwithrule.add_operate(single2);
            item.addcatchrule();
            this.catchlist.Add(item);
        }

        /// <summary>
        /// Each step is written as its own repeated catchlist entry, in list order, which init
        /// relies on to rebuild the same order. loadfrom, changerule and ifchangetime are not
        /// saved.
        /// </summary>
        public byte[] madetobyte()
        {
            belnelix_classsave_function function = new belnelix_classsave_function();
            for (int i = 0; i < this.catchlist.Count; i++)
            {
                function.addsingle("catchlist", this.catchlist[i].madetobyte());
            }
            function.addsingle("char_utf8", BitConverter.GetBytes(this.char_utf8));
            function.addsingle("rulename", Encoding.GetEncoding(936).GetBytes(this.rulename));
            function.addsingle("inherit", Encoding.GetEncoding(936).GetBytes(this.inherit));
            function.addsingle("multirun", BitConverter.GetBytes(this.multirun));
            function.addsingle("multigather", this.multigather.madetobyte());
            function.addsingle("exampleurl", Encoding.GetEncoding(936).GetBytes(this.exampleurl));
            function.addsingle("lastupdatetime", Encoding.GetEncoding(936).GetBytes(this.lastupdatetime));
            return function.makebyte();
        }

        /// <summary>
        /// Decoding mode 0 and multirun 0 are the defaults, so a new rule reads pages as code page
        /// 936 and does not follow further pages.
        /// </summary>
        public distillcontent()
        {
            this.catchlist = new List<catchsinglecon>();
            this.char_utf8 = 0;
            this.loadfrom = "";
            this.rulename = "";
            this.inherit = "";
            this.multirun = 0;
            this.multigather = new operate_gather(3);
            this.htmltemp = new htmlcontentlist();
            this.httpdown = new belnelix_http();
            this.exampleurl = "";
        }

        /// <summary>
        /// Decodes the page, works out a base URL, then runs every step in order over the same
        /// text. It returns true only when every step's checkresult is true, and also true for an
        /// empty step list. Null content returns false before any step runs, leaving the earlier
        /// results in place.
        /// </summary>
        public bool getcontent(byte[] content, byte[] parenturl)
        {
            string str;
            if (content == null)
            {
                return false;
            }
            if (this.char_utf8 == 0)
            {
                str = Encoding.GetEncoding(936).GetString(content);
            }
            else if (this.char_utf8 == 1)
            {
                if (belnelix_encode.IsUTF8(content, content.Length) == 1)
                {
                    str = Encoding.UTF8.GetString(content);
                }
                else
                {
                    str = Encoding.GetEncoding(936).GetString(content);
                }
            }
            else if (this.char_utf8 == 2)
            {
                string input = Encoding.UTF8.GetString(content);
                // The pattern is tested against a UTF-8 decoding of the bytes. The ASCII meta tag
                // survives that decoding whichever encoding the page uses.
                Regex regex = new Regex("<meta[^>]*?charset[ ]*=[\"']*utf-8", RegexOptions.IgnoreCase);
                if (regex.Match(input).Success)
                {
                    str = Encoding.UTF8.GetString(content);
                }
                else
                {
                    str = Encoding.GetEncoding(936).GetString(content);
                }
            }
            else
            {
                str = Encoding.UTF8.GetString(content);
            }
            int ben = 0;
            // A base URL found in the page takes precedence; otherwise the steps get their own
            // copy of parenturl.
            byte[] buffer = belnelix_distill_function.getbaseurl(content, parenturl);
            if (buffer == null)
            {
                buffer = new byte[parenturl.Length];
                Array.Copy(parenturl, buffer, parenturl.Length);
            }
            bool flag = true;
            foreach (catchsinglecon catchcon in this.catchlist)
            {
                int num2 = catchcon.catchanddealwith(str, ben, buffer, this.ifchangetime);
                // A step returning 0 or less leaves the offset where it was, so the next step
                // searches from the same place. Example: offsets of 120 and then 0 make the third
                // step start at 120.
                if (num2 > 0)
                {
                    ben = num2;
                }
                if (!catchcon.checkresult)
                {
                    flag = false;
                }
            }
            return flag;
        }

        /// <summary>
        /// Uses the same decoding and base URL as getcontent, but runs only the last step and
        /// appends to its result. The step list must be non-empty, since it indexes Count - 1.
        /// </summary>
        public bool getcontentaddresult(byte[] content, byte[] parenturl)
        {
            string str;
            if (content == null)
            {
                return false;
            }
            if (this.char_utf8 == 0)
            {
                str = Encoding.GetEncoding(936).GetString(content);
            }
            else if (this.char_utf8 == 1)
            {
                if (belnelix_encode.IsUTF8(content, content.Length) == 1)
                {
                    str = Encoding.UTF8.GetString(content);
                }
                else
                {
                    str = Encoding.GetEncoding(936).GetString(content);
                }
            }
            else if (this.char_utf8 == 2)
            {
                string input = Encoding.UTF8.GetString(content);
                Regex regex = new Regex("<meta[^>]*?charset[ ]*=[\"']*utf-8", RegexOptions.IgnoreCase);
                if (regex.Match(input).Success)
                {
                    str = Encoding.UTF8.GetString(content);
                }
                else
                {
                    str = Encoding.GetEncoding(936).GetString(content);
                }
            }
            else
            {
                str = Encoding.UTF8.GetString(content);
            }
            int ben = 0;
            byte[] buffer = belnelix_distill_function.getbaseurl(content, parenturl);
            if (buffer == null)
            {
                buffer = new byte[parenturl.Length];
                Array.Copy(parenturl, buffer, parenturl.Length);
            }
            bool flag = true;
            catchsinglecon item = this.catchlist[this.catchlist.Count - 1];
            // Only this step's checkresult decides the return value.
            ben += item.catchanddealwith_addresult(str, ben, buffer, this.ifchangetime);
            if (!item.checkresult)
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Fetches the page from the cache first, or with up to two download attempts, then
        /// extracts from it. When multirun is 1 and multi is true, it also follows the URLs
        /// produced by multigather and appends their results to the last step. catchnum is 0 if the
        /// first page could not be fetched, 1 after it, and one more for each follow-up page
        /// checked.
        /// </summary>
        public bool getcontent(string url, ref int catchnum, bool multi)
        {
            this.urlhash.clear();
            catchnum = 0;
            this.multigather.clearnum();
            // A cached page needs no download, and url keeps the requested value.
            byte[] buffer = this.htmltemp.findurl(url);
            if (buffer == null)
            {
                this.httpdown.initurl(url);
                bool downloaded = false;
                for (int i = 0; i < 2; i++)
                {
                    downloaded = this.httpdown.autodownload();
                    if (downloaded)
                    {
                        break;
                    }
                }
                if (downloaded)
                {
                    // The page is cached under the requested URL so that a later call can find it
                    // there; extraction then uses the source URL reported by the downloader.
                    this.htmltemp.add(url, this.httpdown.sourceurl, this.httpdown.htmlcontent, this.httpdown.htmlcontent.Length);
                    url = this.httpdown.sourceurl;
                }
                else
                {
                    return false;
                }
                buffer = this.httpdown.htmlcontent;
            }
            catchnum = 1;
            bool success = this.getcontent(buffer, Encoding.GetEncoding(936).GetBytes(url));
            bool nextpage = true;
            int circlenum = 0;
            // Recording the first page means a follow-up list that points back to it ends the call
            // instead of fetching the page again.
            this.urlhash.addurl(url);
            while (nextpage && success)
            {
                nextpage = false;
                if ((this.multirun == 1) && multi)
                {
                    // A ret below 0 aborts with false; 2 asks for another round after this one; 0
                    // or an empty list ends the call with the current success value.
                    ret_stringoperate operate = this.getmultiurl(buffer, Encoding.GetEncoding(936).GetBytes(url), circlenum);
                    if (operate.ret < 0)
                    {
                        return false;
                    }
                    if (operate.ret == 2)
                    {
                        nextpage = true;
                    }
                    if ((operate.ret == 0) || (operate.result.Length == 0))
                    {
                        return success;
                    }
                    char[] separator = new char[] { '\t' };
                    // The URLs are tab-separated. The first URL already visited, or any URL after
                    // success turns false, returns immediately.
                    foreach (string str in operate.result.Split(separator))
                    {
                        if (!this.urlhash.checkurl(str) && success)
                        {
                            this.urlhash.addurl(str);
                            url = str;
                            buffer = this.htmltemp.findurl(str);
                            if (buffer == null)
                            {
                                this.httpdown.initurl(str);
                                if (success && this.httpdown.autodownload())
                                {
                                    this.htmltemp.add(str, this.httpdown.sourceurl, this.httpdown.htmlcontent, this.httpdown.htmlcontent.Length);
                                    url = this.httpdown.sourceurl;
                                }
                                else
                                {
                                    // A failed download is cached as an empty entry with length 0,
                                    // which findurl treats as a miss, so the URL will be tried
                                    // again later. The failure clears success only when no further
                                    // round is expected.
                                    this.htmltemp.add(str, "", null, 0);
                                    if (!nextpage)
                                    {
                                        success = false;
                                    }
                                }
                                buffer = this.httpdown.htmlcontent;
                            }
                            // If the appended result fails the checks while another round is
                            // expected, the call ends with the current success value. Otherwise
                            // the page is counted and success is cleared, which makes the next URL
                            // end the call.
                            if (!this.getcontentaddresult(buffer, Encoding.GetEncoding(936).GetBytes(url)))
                            {
                                if (nextpage)
                                {
                                    return success;
                                }
                                catchnum++;
                                success = false;
                            }
                            else
                            {
                                catchnum++;
                            }
                        }
                        else
                        {
                            return success;
                        }
                    }
                    circlenum++;
                    // Caps the loop at 101 rounds, so a gather that keeps returning 2 cannot loop
                    // without end.
                    if (circlenum > 100)
                    {
                        break;
                    }
                }
                else
                {
                    return success;
                }
            }
            return success;
        }

        /// <summary>
        /// Decodes the page with the same mode rules as getcontent and runs multigather on it from
        /// offset 0. It passes the base URL, the parent URL and the round number. Null content
        /// yields a default ret_stringoperate.
        /// </summary>
        public ret_stringoperate getmultiurl(byte[] content, byte[] parent, int circlenum)
        {
            string con;
            if (content == null)
            {
                return new ret_stringoperate();
            }
            if (this.char_utf8 == 0)
            {
                con = Encoding.GetEncoding(936).GetString(content);
            }
            else if (this.char_utf8 == 1)
            {
                if (belnelix_encode.IsUTF8(content, content.Length) == 1)
                {
                    con = Encoding.UTF8.GetString(content);
                }
                else
                {
                    con = Encoding.GetEncoding(936).GetString(content);
                }
            }
            else if (this.char_utf8 == 2)
            {
                string input = Encoding.UTF8.GetString(content);
                Regex regex = new Regex("<meta[^>]*?charset[ ]*=[\"']*utf-8", RegexOptions.IgnoreCase);
                if (regex.Match(input).Success)
                {
                    con = Encoding.UTF8.GetString(content);
                }
                else
                {
                    con = Encoding.GetEncoding(936).GetString(content);
                }
            }
            else
            {
                con = Encoding.UTF8.GetString(content);
            }
            byte[] buffer = belnelix_distill_function.getbaseurl(content, parent);
            if (buffer == null)
            {
                buffer = new byte[parent.Length];
                Array.Copy(parent, buffer, parent.Length);
            }
            return this.multigather.operaterun(con, 0, buffer, parent, circlenum, this.ifchangetime);
        }

        /// <summary>
        /// Shares the history's page list by reference, so pages downloaded afterwards are added to
        /// that history too.
        /// </summary>
        public void loadhissave(his_url_save his_html)
        {
            this.htmltemp = his_html.content;
        }

        /// <summary>
        /// Returns false only when the file cannot be read. init reports nothing, so a file with
        /// missing fields still loads, with defaults for those fields.
        /// </summary>
        public bool loadfromfile(string filename)
        {
            byte[] con = belnelix_classsave_function.loadtofileB(filename);
            if (con == null)
            {
                return false;
            }
            this.init(con);
            this.loadfrom = filename;
            this.changerule = false;
            return true;
        }

        /// <summary>
        /// Rewrites the file the rule came from, and returns false when there is none. changerule
        /// is cleared before saving, whatever the save returns.
        /// </summary>
        public bool coveroldrule()
        {
            if (this.loadfrom != "")
            {
                this.changerule = false;
                return belnelix_classsave_function.savetofileB(this.loadfrom, this.madetobyte());
            }
            return false;
        }

        /// <summary>
        /// Clears the step list first, so loading replaces the steps rather than merging them.
        /// Steps are read in stored order; every other field takes its first entry or a default.
        /// </summary>
        public void init(byte[] con)
        {
            this.catchlist.Clear();
            this.changerule = false;
            this.char_utf8 = 0;
            belnelix_classsave_function function = new belnelix_classsave_function();
            function.initfrombyte(con);
            int num = 0;
            int num2 = function.find("catchlist", num);
            while (num2 >= 0)
            {
                catchsinglecon item = new catchsinglecon("");
                item.init(function.savelist[num2].con);
                this.catchlist.Add(item);
                // Searching from just past the last match moves on to the next step; searching
                // from 0 again would keep finding the first one.
                num = num2 + 1;
                num2 = function.find("catchlist", num);
            }
            num2 = function.find("char_utf8", 0);
            if (num2 == -1)
            {
                this.char_utf8 = 0;
            }
            else
            {
                this.char_utf8 = BitConverter.ToInt32(function.savelist[num2].con, 0);
            }
            num2 = function.find("rulename", 0);
            if (num2 == -1)
            {
                // A missing name, like a missing inherit value below, becomes a fixed placeholder
                // string.
                this.rulename = "未知规则";
            }
            else
            {
                this.rulename = Encoding.GetEncoding(936).GetString(function.savelist[num2].con);
            }
            num2 = function.find("inherit", 0);
            if (num2 == -1)
            {
                this.inherit = "模版规则";
            }
            else
            {
                this.inherit = Encoding.GetEncoding(936).GetString(function.savelist[num2].con);
            }
            num2 = function.find("multirun", 0);
            if (num2 == -1)
            {
                this.multirun = 0;
            }
            else
            {
                this.multirun = BitConverter.ToInt32(function.savelist[num2].con, 0);
            }
            num2 = function.find("multigather", 0);
            if (num2 == -1)
            {
                this.multigather.clear();
            }
            else
            {
                this.multigather.init(function.savelist[num2].con);
            }
            num2 = function.find("exampleurl", 0);
            if (num2 == -1)
            {
                this.exampleurl = "";
            }
            else
            {
                this.exampleurl = Encoding.GetEncoding(936).GetString(function.savelist[num2].con);
            }
            num2 = function.find("lastupdatetime", 0);
            if (num2 == -1)
            {
                this.lastupdatetime = Convert.ToDateTime("1970-1-1").ToString();
            }
            else
            {
                this.lastupdatetime = Encoding.GetEncoding(936).GetString(function.savelist[num2].con);
            }
        }

        /// <summary>
        /// Moves step i to the front and keeps the others in order; an out-of-range index does
        /// nothing. Example: [A,B,C] with i=2 becomes [A,B], reversed [B,A], then [B,A,C], reversed
        /// [C,A,B].
        /// </summary>
        public void setfistposion(int i)
        {
            if ((this.catchlist.Count > i) && (i >= 0))
            {
                catchsinglecon item = this.catchlist[i];
                this.catchlist.Remove(item);
                this.catchlist.Reverse();
                this.catchlist.Add(item);
                this.catchlist.Reverse();
                this.changerule = true;
            }
        }

        /// <summary>
        /// Returns the first step with exactly this sign, or null; signs are not required to be
        /// unique.
        /// </summary>
        public catchsinglecon showcatchlist(string sign)
        {
            foreach (catchsinglecon catchcon in this.catchlist)
            {
                if (catchcon.sign.Equals(sign))
                {
                    return catchcon;
                }
            }
            return null;
        }

        /// <summary>
        /// loadfrom is cleared before writing and set only on success, so coveroldrule never
        /// targets a file that failed to save.
        /// </summary>
        public bool savetofile(string filename)
        {
            this.loadfrom = "";
            this.changerule = false;
            bool flag = belnelix_classsave_function.savetofileB(filename, this.madetobyte());
            if (flag)
            {
                this.loadfrom = filename;
            }
            return flag;
        }
    }

    /// <summary>
    /// One cached page: the requested URL, the URL the content came from, the raw bytes and a
    /// separately stored length. findurl serves the page only when contentlen is positive.
    /// </summary>
    public class htmlcontent
    {
        public string url;
        public string realurl;
        public byte[] content;
        public int contentlen;

        public htmlcontent()
        {
            this.url = "";
            this.realurl = "";
            this.content = null;
            this.contentlen = 0;
        }

        /// <summary>
        /// A missing entry leaves its default and makes the result false, but the other entries are
        /// still read. The content bytes are copied out of the parsed entry.
        /// </summary>
        public bool initfrombyte(byte[] con)
        {
            belnelix_classsave_function function = new belnelix_classsave_function();
            function.initfrombyte(con);
            bool flag = true;
            int num = function.find("url", 0);
            if (num == -1)
            {
                this.url = "";
                flag = false;
            }
            else
            {
                this.url = Encoding.GetEncoding(936).GetString(function.savelist[num].con);
            }
            num = function.find("realurl", 0);
            if (num == -1)
            {
                this.realurl = "";
                flag = false;
            }
            else
            {
                this.realurl = Encoding.GetEncoding(936).GetString(function.savelist[num].con);
            }
            num = function.find("content", 0);
            if (num == -1)
            {
                this.content = null;
                flag = false;
            }
            else
            {
                this.content = new byte[function.savelist[num].con.Length];
                Array.Copy(function.savelist[num].con, this.content, function.savelist[num].con.Length);
            }
            num = function.find("contentlen", 0);
            if (num == -1)
            {
                this.contentlen = 0;
                flag = false;
            }
            else
            {
                this.contentlen = BitConverter.ToInt32(function.savelist[num].con, 0);
            }
            return flag;
        }

        public byte[] madetobyte()
        {
            belnelix_classsave_function function = new belnelix_classsave_function();
            function.addsingle("url", Encoding.GetEncoding(936).GetBytes(this.url));
            function.addsingle("realurl", Encoding.GetEncoding(936).GetBytes(this.realurl));
            // content is passed as is, so a failed download's null content goes to addsingle
            // unchanged.
            function.addsingle("content", this.content);
            function.addsingle("contentlen", BitConverter.GetBytes(this.contentlen));
            return function.makebyte();
        }
    }

    /// <summary>
    /// Page cache in which add keeps one entry per URL; both lookup and replacement are linear
    /// scans.
    /// </summary>
    public class htmlcontentlist
    {
        public List<htmlcontent> list;

        /// <summary>
        /// Copies the content so later changes to the caller's buffer do not reach the cache. Any
        /// existing entry for the URL is removed, and the new one is appended at the end.
        /// </summary>
        public void add(string url, string source, byte[] content, int contentlen)
        {
            htmlcontent item = new htmlcontent
            {
                url = url,
                realurl = source,
                contentlen = contentlen
            };
            if (content != null)
            {
                item.content = new byte[content.Length];
                Array.Copy(content, item.content, content.Length);
            }
            foreach (htmlcontent content2 in this.list)
            {
                if (content2.url == url)
                {
                    this.list.Remove(content2);
                    // The break right after Remove is required, because continuing a foreach over
                    // a modified List throws InvalidOperationException.
                    break;
                }
            }
            this.list.Add(item);
        }

        public void clear()
        {
            this.list.Clear();
        }

        /// <summary>
        /// Returns the stored array itself. Entries with contentlen 0 count as missing, since
        /// failed downloads are stored that way.
        /// </summary>
        public byte[] findurl(string url)
        {
            foreach (htmlcontent content in this.list)
            {
                if ((content.url == url) && (content.contentlen > 0))
                {
                    return content.content;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the list with the stored entries, in order, and returns how many were read;
        /// input with no entries gives 0.
        /// </summary>
        public int init(byte[] con)
        {
            this.list.Clear();
            belnelix_classsave_function function = new belnelix_classsave_function();
            function.initfrombyte(con);
            int dector = 0;
            int num2 = function.find("htmlcontent", dector);
            int num3 = 0;
            while (num2 >= 0)
            {
                htmlcontent item = new htmlcontent();
                item.initfrombyte(function.savelist[num2].con);
                this.list.Add(item);
                dector = num2 + 1;
                num2 = function.find("htmlcontent", dector);
                num3++;
            }
            return num3;
        }

        public htmlcontentlist()
        {
            this.list = new List<htmlcontent>();
        }

        public byte[] madetobyte()
        {
            belnelix_classsave_function function = new belnelix_classsave_function();
            for (int i = 0; i < this.list.Count; i++)
            {
                function.addsingle("htmlcontent", this.list[i].madetobyte());
            }
            return function.makebyte();
        }
    }

    /// <summary>
    /// A saved history: one URL plus the page cache gathered for it.
    /// </summary>
    public class his_url_save
    {
        public htmlcontentlist content;
        public string url;

        /// <summary>
        /// Keeps a reference to hisstore, so later additions to that list show up here as well.
        /// </summary>
        public void savehtmlfromstore(string htmlurl, htmlcontentlist hisstore)
        {
            this.url = htmlurl;
            this.content = hisstore;
        }

        /// <summary>
        /// A missing content entry clears the current list in place, which also empties any
        /// distillcontent sharing that list.
        /// </summary>
        public bool init(byte[] con)
        {
            belnelix_classsave_function function = new belnelix_classsave_function();
            function.initfrombyte(con);
            bool flag = true;
            int num = function.find("url", 0);
            if (num == -1)
            {
                this.url = "";
                flag = false;
            }
            else
            {
                this.url = Encoding.GetEncoding(936).GetString(function.savelist[num].con);
            }
            num = function.find("content", 0);
            if (num == -1)
            {
                this.content.clear();
                flag = false;
            }
            else
            {
                this.content.init(function.savelist[num].con);
            }
            return flag;
        }

        public bool loadfromfile(string filename)
        {
            byte[] con = belnelix_classsave_function.loadtofileB(filename);
            if (con == null)
            {
                return false;
            }
            // Returns init's result, so a readable file that is missing a field still reports
            // false.
            return this.init(con);
        }

        public byte[] madetobyte()
        {
            belnelix_classsave_function function = new belnelix_classsave_function();
            function.addsingle("content", this.content.madetobyte());
            function.addsingle("url", Encoding.GetEncoding(936).GetBytes(this.url));
            return function.makebyte();
        }

        public his_url_save()
        {
            this.content = new htmlcontentlist();
            this.url = "";
        }

        public bool savetofile(string filename)
        {
            return belnelix_classsave_function.savetofileB(filename, this.madetobyte());
        }
    }

    /// <summary>
    /// Record of URLs visited during one multi-page fetch. addurl does not check for duplicates, so
    /// callers test checkurl first.
    /// </summary>
    public class multicatchsift
    {
        public List<string> urllist = new List<string>();

        public void clear()
        {
            this.urllist.Clear();
        }

        /// <summary>
        /// Uses an exact, case-sensitive comparison in a linear scan.
        /// </summary>
        public bool checkurl(string url)
        {
            foreach (string str in this.urllist)
            {
                if (url == str)
                {
                    return true;
                }
            }
            return false;
        }

        public void addurl(string url)
        {
            this.urllist.Add(url);
        }
    }
}
