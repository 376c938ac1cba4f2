using System;
using System.Text;


using System.Text.RegularExpressions;

#region 字符串分析算法
namespace dalridor
{
    /// <summary>
    /// 返回值为字符串的操作类
    /// </summary>
    public class ret_stringoperate
    {
        /// <summary>
        /// 操作返回值
        /// </summary>
        public int ret;
        /// <summary>
        /// 逻辑开始变化处
        /// </summary>
        public int benchange;
        /// <summary>
        /// 下次逻辑开始的处理位置
        /// </summary>
        public int con_offset;
        /// <summary>
        /// 操作后的字符串
        /// </summary>
        public string result;

        /// <summary>
        /// 初始化
        /// </summary>
        public ret_stringoperate()
        {
            this.ret = 0;
            this.con_offset = 0;
            this.result = "";
            this.benchange = 0;
        }
    }
    /// <summary>
    /// 字符串分析算法
    /// </summary>
    public class belnelix_distill_function
    {
        /// <summary>
        /// 获取con中第一个baseurl
        /// </summary>
        /// <param name="con">内容</param>
        /// <param name="parenturl">父网址</param>
        /// <returns></returns>
        public static byte[] getbaseurl(byte[] con, byte[] parenturl)
        {
            byte[] ret = null;
            int iret = belnelix_byte_function.bytestr(con, System.Text.Encoding.GetEncoding(936).GetBytes("<base"));
            //没有base
            if (iret == -1)
                iret = belnelix_byte_function.bytestr(con, System.Text.Encoding.GetEncoding(936).GetBytes("<BASE"));
            //大小写都没有
            if (iret == -1)
                return ret;
            if (iret == 1)
                return ret;
            iret += 5;
            //找href
            for (; ; iret++)
            {//以>结尾否则为假
                if (iret >= con.Length)
                    return ret;
                if (con[iret] == '>')
                    return ret;
                if (!belnelix_byte_function.byte_icmp(con, iret, System.Text.Encoding.GetEncoding(936).GetBytes("href"), 4))
                    continue;
                else
                {
                    iret += 4;
                    break;
                }
            }
            for (; ; iret++)
            {//找到=
                if (iret >= con.Length)
                    return ret;
                if (con[iret] == '>')
                    return ret;
                if (con[iret] != '=')
                    continue;
                else
                {
                    iret++;
                    break;
                }
            }
            while (true)
            {//去空格
                if (iret >= con.Length)
                    return ret;
                if (con[iret] != ' ')
                {
                    if (con[iret] == '"' || con[iret] == '\'')
                    {
                        iret++;
                        if (iret >= con.Length)
                            return ret;
                    }
                    break;
                }
                else
                {
                    iret++;
                    if (iret >= con.Length)
                        return ret;
                }
            }
            while (true)
            {//找非空格
                if (con[iret] == ' ')
                {
                    iret++;
                    if (iret >= con.Length)
                        return ret;
                    continue;
                }
                break;
            }
            int urlstart = iret;

            while (true)
            {//找以结尾符号
                if (con[iret] == '"' || con[iret] == '\'' || con[iret] == '>' || con[iret] == ' ')
                {
                    break;
                }
                iret++;
                if (iret >= con.Length)
                    return ret;
            }
            int urlend = iret;

            if (urlend == urlstart)
                return ret;

            byte[] byts = new byte[urlend - urlstart];
            belnelix_byte_function.byte_upblankcopy(con, urlstart, urlend, byts);

            //判断是否为地址
            for (int i = 0; i < byts.Length; i++)
            {
                if (byts[i] == '\\')
                    byts[i] = (byte)'/';
                if (byts[i] == ':' && (i + 1) < byts.Length)
                {
                    if (i == 0 || !(byts[i - 1] == 'P' || byts[i - 1] == 'p'))
                    {
                        int port = belnelix_byte_function.bytetoint(byts, i + 1);
                        if (port == 0 || port > 10000)
                            return ret;
                    }
                }
            }
            ret = html_operate.bytes_addhttp(byts, parenturl);


            return ret;
        }

        /// <summary>
        /// 获取标签内的内容
        /// </summary>
        /// <param name="con">源字符串</param>
        /// <param name="prefix">前置标志</param>
        /// <param name="postfix">后置标志</param>
        /// <param name="containpre">返回值中是否包工前置标志</param>
        /// <param name="containpost">返回值中是否包含后置标签</param>
        /// <param name="multi">是否继续为从con中继续搜寻内容默认搜寻到底</param>
        /// <returns></returns>
        public static ret_stringoperate catchcontent(string con, int ben, string prefix, string postfix,
            bool containpre, bool containpost, bool multi)
        {
            ret_stringoperate ret = new ret_stringoperate();

            //从字符串中提取字符
            if (con == null || prefix == null || postfix == null)
                return ret;

            Regex regbengin = new Regex(prefix, RegexOptions.IgnoreCase);
            Regex regend = new Regex(postfix, RegexOptions.IgnoreCase);

            //常去循环直到抓取到底
            for (Match mabengin = regbengin.Match(con, ben); mabengin.Success; )
            {
                if (ret.ret == 0)
                    ret.benchange = mabengin.Index;
                //记录下抓取的位置
                ben = mabengin.Index + mabengin.Length;
                //开始遍式寻找结束
                Match maend = regend.Match(con, ben);
                //如果这次没有找到则返回
                if (!maend.Success)
                    break;
                //保存抓取到的内容
                if (containpre)
                    ret.result += mabengin.ToString();
                ret.result += con.Substring(mabengin.Index + mabengin.Length, maend.Index - (mabengin.Index + mabengin.Length));
                if (containpost)
                    ret.result += maend.ToString();
                ret.ret++;

                ret.con_offset = maend.Index + maend.Length;

                //如果不是一直抓到最底
                if (!multi)
                    break;
                //从前次抓取的结束处开始抓取
                ben = ret.con_offset;
                mabengin = regbengin.Match(con, ben);

            }

            return ret;
        }

        /// <summary>
        /// 从字符串中解析出url
        /// </summary>
        /// <param name="con">上而文</param>
        /// <param name="prefix">url的前缀</param>
        /// <param name="postfix">url的后缀</param>
        /// <param name="parenturl">父url</param>
        /// <param name="containfirst">是否要原网址</param>
        /// <returns></returns>
        public static ret_stringoperate getmultiurl(string con, string prefix, string postfix, byte[] parenturl, bool containfirst)
        {
            //获取需要的位置并进行分割
            ret_stringoperate ret = catchcontent(con, 0, prefix, postfix, false, false, false);
            if (ret.ret == 0)
            {
                return ret;
            }
            //处理分割
            catchurllist catchlist = new catchurllist();
            int iret = catchlist.catchurl(ret.result, parenturl);
            if (iret == 0)
            {
                ret.ret = 0;
                ret.con_offset = 0;
                ret.result = "";
                return ret;
            }

            //整理分割结果
            ret.result = "";

            int retcnt = 2;
            //是否成功
            bool ifsucceed = true;
            if (containfirst && iret == 1)
            {
                ret.ret = 0;
                ret.con_offset = 0;
                ret.result = "";
                return ret;
            }
            if (containfirst)
            {
                catchlist.urllist.RemoveAt(0);
            }
            foreach (urlinfo url in catchlist.urllist)
            {
                int cnt = belnelix_byte_function.bytetoint(System.Text.Encoding.GetEncoding(936).GetBytes(url.showlabel()), 0);
                if (cnt == 0)
                {
                    break;
                }
                if (cnt != retcnt)
                    ifsucceed = false;
                string parent = System.Text.Encoding.GetEncoding(936).GetString(parenturl);
                if (url.showurl() == parent)
                    ifsucceed = false;

                if (ret.result.Length != 0)
                    ret.result += "\t";
                ret.result += url.showurl();

                retcnt++;
            }

            if (!ifsucceed)
            {
                ret.ret = -1;
                ret.result = "";

            }
            return ret;
        }

        /// <summary>
        /// 从字符串中解析出变量url
        /// </summary>
        /// <param name="con">上而文</param>
        /// <param name="prefix">url的前缀</param>
        /// <param name="postfix">url的后缀</param>
        /// <param name="parenturl">父url</param>
        /// <returns></returns>
        public static ret_stringoperate getmultiurlfromvar(string con, string prefix, string postfix, string parenturl,int ben)
        {
            int cntuu = 0;

            ret_stringoperate ret = new ret_stringoperate();
            try
            {
                if (prefix.IndexOf("@") == 0)
                {
                    prefix = prefix.Substring(1, prefix.Length - 1);
                    string[] strs = prefix.Split('@');
                    if (strs.Length != 2)
                        return ret;
                    ret_stringoperate retstr = catchcontent(con, 0, strs[0], strs[1], false, false, false);
                    if (retstr.ret == 1)
                    {
                        cntuu = Convert.ToInt32(retstr.result);
                    }
                }
                else
                {
                    string valueregex = @"(?<=\b" + prefix + @"[ ""]*[=\(][ ""]*)\d+";
                    Regex regexvalue = new Regex(valueregex, RegexOptions.IgnoreCase);
                    Match mavalue = regexvalue.Match(con, 0);
                    if (!mavalue.Success)
                    {
                        return ret;
                    }
                    cntuu = Convert.ToInt32(con.Substring(mavalue.Index, mavalue.Length));
                }
                
            }
            catch
            {
                cntuu = 0;
            }

            if (cntuu <= 1)
                return ret;
            int posor = parenturl.LastIndexOf(".");
            int posxie = parenturl.LastIndexOf("/");
            if (posor <= 0 || posor < posxie)
                return ret;

            String resultur = parenturl.Substring(0, posor);

            int po2 = resultur.LastIndexOf(",");
            if (resultur.Length - po2 < 4)
            {
                resultur = resultur.Substring(0, po2);
            }
            else
            {
                int po1 = resultur.LastIndexOf("_");
                if (resultur.Length - po1 < 4)
                {
                    resultur = resultur.Substring(0, po1);
                }
            }

            string urlsuffer = parenturl.Substring(posor, parenturl.Length - posor);

            ret.ret = 1;
            StringBuilder sbur = new StringBuilder(1024);
            for (int i = 0; i < cntuu - 1; i++)
            {
                StringBuilder sbpos = new StringBuilder(32);
                sbpos.AppendFormat(postfix, i + ben);
                if (sbur.Length != 0)
                    sbur.Append("\t");
                sbur.Append(resultur);
                sbur.Append(sbpos);
                sbur.Append(urlsuffer);
            }
            ret.result = sbur.ToString();

            return ret;
        }

        /// <summary>
        /// 解析next网址
        /// </summary>
        /// <param name="con">上下文</param>
        /// <param name="prefix">前缀</param>
        /// <param name="parenturl">父网址</param>
        /// <returns></returns>
        public static ret_stringoperate getmultiurlnext(string con, string prefix, string parenturl)
        {
            ret_stringoperate ret = new ret_stringoperate();

            Regex regexurl = new Regex(prefix, RegexOptions.IgnoreCase);
            Match ma = regexurl.Match(con, 0);
            if (!ma.Success)
            {
                return ret;
            }
            //获取需要的位置并进行分割
            string result = con.Substring(ma.Index, ma.Length);
            catchurllist catchlist = new catchurllist();
            int iret = catchlist.catchurl(result, System.Text.Encoding.GetEncoding(936).GetBytes(parenturl));
            if (iret != 1)
            {
                ret.ret = 0;
                ret.con_offset = 0;
                ret.result = "";
                return ret;
            }

            ret.result = catchlist.urllist[0].showurl();
            ret.ret = 2;
            return ret;
        }

        /// <summary>
        /// 解析madnext网址
        /// </summary>
        /// <param name="con">上下文</param>
        /// <param name="prefix">前缀</param>
        /// <param name="parenturl">父网址</param>
        /// <returns></returns>
        public static ret_stringoperate getmultimadenexturl(string con, byte[] prefix, string postfix, string parenturl)
        {
            ret_stringoperate ret = new ret_stringoperate();

            if (parenturl == null)
                return ret;
            int posor = parenturl.LastIndexOf(".");
            int posxie = parenturl.LastIndexOf("/");
            if (posor <= 0 || posor < posxie)
                return ret;
            String resultur = parenturl.Substring(0, posor);
           
            int po2 = resultur.LastIndexOf(",");
            int posnext = belnelix_byte_function.bytetoint(prefix, 0);
            if (resultur.Length - po2 < 4)
            {
                string number = resultur.Substring(po2, resultur.Length - po2);
                posnext = belnelix_byte_function.bytetoint(System.Text.Encoding.GetEncoding(936).GetBytes(number), 0);
                posnext++;
                resultur = resultur.Substring(0, po2);
            }
            else
            {
                po2 = resultur.LastIndexOf("_");
                if (resultur.Length - po2 < 4)
                {
                    string number = resultur.Substring(po2, resultur.Length - po2);
                    posnext = belnelix_byte_function.bytetoint(System.Text.Encoding.GetEncoding(936).GetBytes(number), 0);
                    posnext++;
                    resultur = resultur.Substring(0, po2);
                }
            }
            
            string urlsuffer = parenturl.Substring(posor, parenturl.Length - posor);

            ret.ret = 2;

            StringBuilder sb = new StringBuilder(1024);
            StringBuilder sbpos = new StringBuilder(32);
            sbpos.AppendFormat(postfix, posnext);
            sb.Append(resultur);
            sb.Append(sbpos);
            sb.Append(urlsuffer);

            ret.result = sb.ToString();

            return ret;
        }
    }
}
#endregion
