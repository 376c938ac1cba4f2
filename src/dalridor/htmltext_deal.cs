/*
 * Pulls links out of HTML held as code page 936 bytes and reads query-string values.
 * catchurllist.catchurl walks the buffer, trying ifurl for an <a ... href> link and then
 * ifoptionurl for an <option ... value> entry at each position. A match returns a urlinfo and
 * moves the shared position past what it consumed; otherwise it returns null and catchurl
 * advances. Results collect in the public urllist, which each scan empties first and delurlcontain
 * can filter. GetQueryString holds one URL and extracts a named parameter with a regular
 * expression.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace dalridor
{
    //单个url节点
    public class urlinfo
    {
        private string url; private string label; private string parentmark;
        /// <summary>
        /// url and label are trimmed here; parentmark is stored as given.
        /// </summary>
        public urlinfo(string u,string l,string parent_mark)
        {
            url = u.Trim();
            label = l.Trim();
            parentmark = parent_mark;
        }
        public string showurl()
        {
            return url;
        }
        public string showlabel()
        {
            return label;
        }
        //类内处理
        public void selfdel()
        {
            // Drops the query string only when the part before '?' contains .htm (which also
            // covers .html); "list.htm?p=2" becomes "list.htm", while a '?' at index 0 or a
            // non-.htm path is left alone.
            int result = url.IndexOf("?");
            if (result > 0)
            {
                string part1 = url.Substring(0,result);
                if (part1.IndexOf(".htm") > 0 || part1.IndexOf(".html") > 0)
                    url = part1;
            }
        }
        public string showparentmark()
        {
            return parentmark;
        }
    }
    //url列表
    public class catchurllist
    {
        /// <summary>
        /// delurlcontain replaces this reference, so a list obtained earlier keeps the old entries.
        /// </summary>
        public List<urlinfo> urllist;
        public catchurllist()
        {
            urllist = new List<urlinfo>();
        }
        //敲掉。。
        private void clear()
        {
            urllist.Clear();
        }
        private void addurl(string url, string lable)
        {
            urlinfo temp = new urlinfo(url, lable,"");
            urllist.Add(temp);
        }
        public int catchurl(string con, byte[] parenturl)
        {
            // Each scan starts from an empty list, so earlier results are discarded.
            clear();
            // Converting to code page 936 lets this overload share the byte scan with the one
            // below.
            byte[] source = System.Text.Encoding.GetEncoding(936).GetBytes(con);
            int ct = 0; int url_start = 0; urlinfo temp;
            while (url_start < source.Length)
            {
                temp = ifurl(source, ref url_start,parenturl);
                if (temp != null)
                {
                    urllist.Add(temp);
                    ct++;
                }
                else
                {
                      temp=ifoptionurl(source, ref url_start, parenturl);
                      if (temp != null)
                      {
                          urllist.Add(temp);
                          ct++;
                      }
                      else
                      {
                          // No match here: a byte above 128 is taken as the lead byte of a
                          // two-byte character and both bytes are skipped, so the search does not
                          // restart on a trailing byte.
                          if (source[url_start] > 128)
                              url_start+=2;
                          else
                              url_start++;
                      }
                }
                
            }
            // Equals urllist.Count right after the call, since the list was cleared and only added
            // to.
            return ct;
        }
        /// <summary>
        /// Expects bytes already in code page 936; the caller's array is scanned in place.
        /// </summary>
        public int catchurl(byte[] con, byte[] parenturl)
        {
            clear();
            byte[] source = con;
            int ct = 0; int url_start = 0; urlinfo temp;
            
            while (url_start < source.Length)
            {
                temp = ifurl(source, ref url_start, parenturl);
                if (temp != null)
                {
                    urllist.Add(temp);
                    ct++;
                }
                else
                {
                    temp = ifoptionurl(source, ref url_start, parenturl);
                    if (temp != null)
                    {
                        urllist.Add(temp);
                        ct++;
                    }
                    else
                    {
                        if (source[url_start] > 128)
                            url_start += 2;
                        else
                            url_start++;
                    }
                }
                
            }
            return ct;
        }

        //url函数吧。。所有带href的返回url list
        public static urlinfo ifurl(byte[] con, ref int ben,byte[] parenturl)
        {
            // Returns null with ben untouched unless an <a tag with an href starts exactly at ben.
            // On success ben moves past </a>, or to the next <a if the link never closes.
            urlinfo temp = null;
            try
            {
                if (con.Length <= ben)
                    return temp;
                // Tag and attribute names are encoded like the buffer so they can be compared byte
                // for byte.
                byte[] starttag = System.Text.Encoding.GetEncoding(936).GetBytes("<a");
                byte[] attrname = System.Text.Encoding.GetEncoding(936).GetBytes("href");
                byte[] endtag = System.Text.Encoding.GetEncoding(936).GetBytes("</a>");
                if (belnelix_byte_function.byte_icmp(con, ben, starttag, starttag.Length) == false)
                    return temp; 

                int position = ben+starttag.Length;
                if (position >= con.Length)
                    return temp;
                // Looks for href inside the tag, stepping over (...) runs and nested <...>;
                // reaching the tag's own '>' first means there is no href.
                while (!belnelix_byte_function.byte_icmp(con, position, attrname, attrname.Length))
                {
                    if (con[position] == '(')
                    {
                        while (con[position] != ')')
                        {
                            position++;
                            if (position >= con.Length)
                                return temp;
                        }
                    }
                    if (con[position] == '<')
                    {
                        while (con[position] != '>')
                        {
                            position++;
                            if (position >= con.Length)
                                return temp;
                        }
                    }
                    else
                    {

                        if (con[position] == '>')
                            return temp;
                    }
                
                    position++;
                    if (position >= con.Length)
                        return temp;

                }
                position += attrname.Length;
                if (position >= con.Length)
                    return temp;
                // Only '=' may follow href before the value; a '>' ends the tag and rejects it.
                while (con[position] != '=')
                {
                    if (con[position] == '>')
                       return temp;
                    position++;
                    if (position >= con.Length)
                        return temp;
                }
                position++;
                if (position >= con.Length)
                    return temp;
                // Spaces, at most one opening quote, then spaces again are skipped, so href = "x",
                // href='x' and href=x all start the value at x.
                while (con[position] == ' ')
                {
                    position++;
                    if (position >= con.Length)
                        return temp;
                }
                if (con[position] == '\"' || con[position] == '\'')
                {
                    position++;
                    if (position >= con.Length)
                        return temp;
                }
                while (con[position] == ' ')
                {
                    position++;
                    if (position >= con.Length)
                        return temp;
                }
                int start = position;
                // The value ends at the first quote, space or '>'. For <a href="news.htm">Top</a>,
                // start is at 'n' and end is at the closing quote.
                while (con[position] != '\"' && con[position] != '\'' && con[position] != '>' && con[position] != ' ')
                {
                    position++;
                    if (position >= con.Length)
                        return temp;
                }
                int end = position;
                // Advances to the '>' closing the opening tag, again stepping over (...) and
                // <...>, so the label scan begins on the first text byte.
                while (con[position] != '>')
                {
                    if (con[position] == '(')
                    {
                        while (con[position] != ')')
                        {
                            position++;
                            if (position >= con.Length)
                                return temp;
                        }
                    }
                    if (con[position] == '<')
                    {
                        while (con[position] != '>')
                        {
                            position++;
                            if (position >= con.Length)
                                return temp;
                        }
                    }
                    position++;
                    if (position >= con.Length)
                        return temp;
                }
                position++;
                if (position >= con.Length)
                    return temp;
                // An empty value such as href="" yields no link.
                if (end == start)
                    return temp;
                byte[] urlstring = new byte[end - start];

                belnelix_byte_function.byte_upblankcopy(con, start, end, urlstring);
                // The copied value is combined with parenturl by html_operate.bytes_addhttp; a
                // null result there discards the link.
                byte[] newurl = html_operate.bytes_addhttp(urlstring, parenturl);
                if (newurl == null)
                    return temp;
                else
                {
                    if (position >= con.Length)
                        return temp;
                    else
                    {
                        StringBuilder newlabel = new StringBuilder(128); 
                        // Collects label text up to </a>, or up to a following <a if the first is
                        // not closed. Inner tags such as <b> are skipped and only their text is
                        // kept, and bytes above 128 are decoded two at a time as one character.
                        while (!belnelix_byte_function.byte_icmp(con, position, endtag, endtag.Length)&& !belnelix_byte_function.byte_icmp(con, position, starttag, starttag.Length))
                        {
                                if (con[position] == '<')
                                {
                                    while (con[position] != '>')
                                    {
                                        position++;
                                        if (position >= con.Length)
                                            return temp;
                                    }
                                    position++;
                                    if (position >= con.Length)
                                        return temp;
                                }
                                else
                                {
                                    if (con[position] <= 128)
                                    {
                                        newlabel.Append(System.Text.Encoding.GetEncoding(936).GetString(con, position, 1));
                                        position++;
                                    }
                                    else
                                    {
                                        newlabel.Append(System.Text.Encoding.GetEncoding(936).GetString(con, position, 2));
                                        position+=2;
                                    }
                                    // Reaching the end of the buffer before the label closes drops
                                    // the link even though its URL was read.
                                    if (position >= con.Length)
                                        return temp;
                                }
                        }
                        if (belnelix_byte_function.byte_icmp(con, position, endtag, endtag.Length))
                        {
                            ben = position + endtag.Length;
                        }
                        else
                            ben = position;
                        // In the example this gives label "Top" and the resolved news.htm;
                        // parentmark is empty for every link found by scanning.
                        temp = new urlinfo(System.Text.Encoding.GetEncoding(936).GetString(newurl), newlabel.ToString(), "");
                    }
                }
            }catch
            {
                // Exceptions, such as decoding a two-byte character that starts on the last byte,
                // become a null result.
                temp = null;
            }
           
            return temp;
        }
        //option函数，所有带value的返回url
        public static urlinfo ifoptionurl(byte[] con, ref int ben, byte[] parenturl)
        {
            // Same walk as ifurl for <option ... value=...>: the value becomes the URL and the
            // option text the label, ending at </option> or the next <option. ben moves only on
            // success.
            urlinfo temp = null;
            try
            {
                if (con.Length <= ben)
                    return temp;
                byte[] starttag = System.Text.Encoding.GetEncoding(936).GetBytes("<option");
                byte[] attrname = System.Text.Encoding.GetEncoding(936).GetBytes("value");
                byte[] endtag = System.Text.Encoding.GetEncoding(936).GetBytes("</option>");
                if (belnelix_byte_function.byte_icmp(con, ben, starttag, starttag.Length) == false)
                    return temp;

                int position = ben + starttag.Length;
                if (position >= con.Length)
                    return temp;
                // Stepping over (...) and <...> works as in ifurl; a '>' before value means the
                // option carries none.
                while (!belnelix_byte_function.byte_icmp(con, position, attrname, attrname.Length))
                {
                    if (con[position] == '(')
                    {
                        while (con[position] != ')')
                        {
                            position++;
                            if (position >= con.Length)
                                return temp;
                        }
                    }
                    if (con[position] == '<')
                    {
                        while (con[position] != '>')
                        {
                            position++;
                            if (position >= con.Length)
                                return temp;
                        }
                    }
                    else
                    {

                        if (con[position] == '>')
                            return temp;
                    }

                    position++;
                    if (position >= con.Length)
                        return temp;

                }
                position += attrname.Length;
                if (position >= con.Length)
                    return temp;
                while (con[position] != '=')
                {
                    if (con[position] == '>')
                        return temp;
                    position++;
                    if (position >= con.Length)
                        return temp;
                }
                position++;
                if (position >= con.Length)
                    return temp;
                while (con[position] == ' ')
                {
                    position++;
                    if (position >= con.Length)
                        return temp;
                }
                if (con[position] == '\"' || con[position] == '\'')
                {
                    position++;
                    if (position >= con.Length)
                        return temp;
                }
                while (con[position] == ' ')
                {
                    position++;
                    if (position >= con.Length)
                        return temp;
                }
                int start = position;
                while (con[position] != '\"' && con[position] != '\'' && con[position] != '>' && con[position] != ' ')
                {
                    position++;
                    if (position >= con.Length)
                        return temp;
                }
                int end = position;
                while (con[position] != '>')
                {
                    if (con[position] == '(')
                    {
                        while (con[position] != ')')
                        {
                            position++;
                            if (position >= con.Length)
                                return temp;
                        }
                    }
                    if (con[position] == '<')
                    {
                        while (con[position] != '>')
                        {
                            position++;
                            if (position >= con.Length)
                                return temp;
                        }
                    }
                    position++;
                    if (position >= con.Length)
                        return temp;
                }
                position++;
                if (end == start)
                    return temp;
                byte[] urlstring = new byte[end - start];

                belnelix_byte_function.byte_upblankcopy(con, start, end, urlstring);
                byte[] newurl = html_operate.bytes_addhttp(urlstring, parenturl);
                if (newurl == null)
                    return temp;
                else
                {
                    if (position >= con.Length)
                        return temp;
                    else
                    {
                        StringBuilder newlabel = new StringBuilder(128);
                        // The label stops at </option> or another <option, so consecutive unclosed
                        // options each get only their own text.
                        while (!belnelix_byte_function.byte_icmp(con, position, endtag, endtag.Length) && !belnelix_byte_function.byte_icmp(con, position, starttag, starttag.Length))
                        {
                            if (con[position] == '<')
                            {
                                while (con[position] != '>')
                                {
                                    position++;
                                    if (position >= con.Length)
                                        return temp;
                                }
                                position++;
                                if (position >= con.Length)
                                    return temp;
                            }
                            else
                            {
                                if (con[position] <= 128)
                                {
                                    newlabel.Append(System.Text.Encoding.GetEncoding(936).GetString(con, position, 1));
                                    position++;
                                }
                                else
                                {
                                    newlabel.Append(System.Text.Encoding.GetEncoding(936).GetString(con, position, 2));
                                    position += 2;
                                }
                                if (position >= con.Length)
                                    return temp;
                            }
                        }
                        // When </option> closes the entry ben skips past it; otherwise ben stops
                        // on the next <option so the following scan step can match it.
                        if (belnelix_byte_function.byte_icmp(con, position, endtag, endtag.Length))
                        {
                            ben = position + endtag.Length;
                        }
                        else
                            ben = position;
                        temp = new urlinfo(System.Text.Encoding.GetEncoding(936).GetString(newurl), newlabel.ToString(), "");
                    }
                }
            }
            catch
            {
                temp = null;
            }

            return temp;
        }
        public void delurlcontain(string mark)
        {
            // Keeps the entries whose URL does not contain mark, in their original order, and
            // installs them as a new list.
            List<urlinfo> temp = new  List<urlinfo>();
            foreach (urlinfo t in urllist)
            {
                if (t.showurl().IndexOf(mark) == -1)
                {
                    temp.Add(t);
                }
            }
            urllist = temp;
        }

    }
    //把url=后的数据取出来
    public class GetQueryString
    {
        /// <summary>
        /// Empty after the default constructor; init or the other constructor replace it, possibly
        /// with null.
        /// </summary>
        private string url;

        public GetQueryString()
        {
            url = "";
        }

        public void init(string htmlurl)
        {
            url = htmlurl;
        }
        public GetQueryString(string htmlurl)
        {
            url = htmlurl;
        }

        public string getguery(string query)
        {

            string getit = null;
            if (url == null)
                return getit;
            // The lookbehind requires the name to follow '?', '&' or ';' and to end in '=', so
            // "id" does not match inside "pid=3". The value is the longest run with no space or
            // '&' that is followed by '&', a comma, a space or the end. "a.htm?id=5&x=1" with
            // query "id" returns "5", matching ignores case, and no match returns null.
            System.Text.RegularExpressions.Regex queryregex = new System.Text.RegularExpressions.Regex(@"(?<=[\?&;]" + query + @"=)([^ &]+)(?=&|$|,| )", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            System.Text.RegularExpressions.Match querymatch = queryregex.Match(url);


            if (querymatch.Success)
                getit = querymatch.Value;
            return getit;
        }
    }

}
