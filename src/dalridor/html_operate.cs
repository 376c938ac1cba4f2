/*
 * Static helpers that scan and rewrite HTML held as raw bytes, with strings built and read through
 * code page 936. Most bytes_ methods test a pattern at offset ben in con and return a
 * ret_byteoperate: ret flags the outcome, con_offset says where the caller resumes scanning, and
 * result, when set, holds bytes to emit in place of what was consumed. bytes_catchimg pulls an
 * image address out of a tag, resolves it with bytes_addhttp and emits a bare img tag;
 * bytes_dellink drops links with enough double-byte text; bytes_geturl lists the links found by
 * catchurllist. The remaining methods keep only GB2312-range double-byte characters, pack them
 * into an 864-byte bitmap and unpack it, and look for WAP markers. No state is shared between
 * calls.
 */
namespace dalridor
{
    using System;
    using System.Management;
    using System.Text;
    using System.Text.RegularExpressions;

    public class html_operate
    {
        /// <summary>
        /// When prefix matches at ben, searches forward for postfix and sets ret to 1 with
        /// con_offset just past it, so the caller skips the whole prefix-to-postfix span; otherwise
        /// returns the object as constructed.
        /// </summary>
        public static ret_byteoperate bytes_Delete_Prefix_Postfix(byte[] con, int ben, byte[] prefix, byte[] postfix)
        {
            ret_byteoperate returnvalue = new ret_byteoperate();
            if (((con.Length <= ben) || (prefix == null)) || (postfix == null))
            {
                return returnvalue;
            }
            if (!belnelix_byte_function.byte_icmp(con, ben, prefix, prefix.Length))
            {
                return returnvalue;
            }
            // The search starts at ben + 1 rather than past the prefix, so a postfix may overlap
            // the prefix bytes. For con "[x]y", ben 0, prefix "[", postfix "]": i = 1 fails and i
            // = 2 matches, giving con_offset 3.
            int i = ben + 1;
            while (i < con.Length)
            {
                if (belnelix_byte_function.byte_icmp(con, i, postfix, postfix.Length))
                {
                    returnvalue.ret = 1;
                    returnvalue.con_offset = i + postfix.Length;
                    break;
                }
                i++;
            }
            return returnvalue;
        }

        /// <summary>
        /// On a match of LookUp at ben, reports the bytes consumed through con_offset and hands
        /// back Replace as the bytes to emit in their place.
        /// </summary>
        public static ret_byteoperate bytes_LookUp_Replace(byte[] con, int ben, byte[] LookUp, byte[] Replace)
        {
            ret_byteoperate returnvalue = new ret_byteoperate();
            if (((con.Length <= ben) || (LookUp == null)) || (Replace == null))
            {
                return returnvalue;
            }
            if (!belnelix_byte_function.byte_icmp(con, ben, LookUp, LookUp.Length))
            {
                return returnvalue;
            }
            returnvalue.ret = 1;
            returnvalue.con_offset = ben + LookUp.Length;
            // result is a fresh array, so the caller can keep it apart from the Replace array it
            // passed in.
            returnvalue.result = new byte[Replace.Length];
            Array.Copy(Replace, returnvalue.result, Replace.Length);
            return returnvalue;
        }

        /// <summary>
        /// Consumes del_byte at ben without emitting anything, with one exception for a lone space
        /// between letters.
        /// </summary>
        public static ret_byteoperate bytes_Delete(byte[] con, int ben, byte[] del_byte)
        {
            ret_byteoperate returnvalue = new ret_byteoperate();
            if ((con.Length <= ben) || (del_byte == null))
            {
                return returnvalue;
            }
            if (!belnelix_byte_function.byte_icmp(con, ben, del_byte, del_byte.Length))
            {
                return returnvalue;
            }
            // A single space is kept when ASCII letters sit on both sides, so words stay apart. In
            // "ab cd" with ben 2, con[1] is 'b' and con[3] is 'c', so no match is reported. The
            // ben bounds keep both neighbour reads inside the array.
            if ((((del_byte.Length == 1) && (del_byte[0] == ' ')) && ((ben > 0) && (ben < (con.Length - 1)))) && ((((con[ben - 1] >= 'a') && (con[ben - 1] <= 'z')) || ((con[ben - 1] >= 'A') && (con[ben - 1] <= 'Z'))) && (((con[ben + 1] >= 'a') && (con[ben + 1] <= 'z')) || ((con[ben + 1] >= 'A') && (con[ben + 1] <= 'Z')))))
            {
                return returnvalue;
            }
            returnvalue.ret = 1;
            returnvalue.con_offset = ben + del_byte.Length;
            return returnvalue;
        }

        /// <summary>
        /// Always reports a match and consumes one character. Nothing checks ben against
        /// con.Length, so the caller must pass ben &lt; con.Length.
        /// </summary>
        public static ret_byteoperate bytes_delall(byte[] con, int ben)
        {
            ret_byteoperate returnvalue = new ret_byteoperate();
            returnvalue.ret = 1;
            // A byte above 0x80 is taken as the lead of a two-byte character and skipped with its
            // trail byte. 0x80 itself counts as a single byte.
            if (con[ben] > 0x80)
            {
                returnvalue.con_offset = ben + 2;
            }
            else
            {
                returnvalue.con_offset = ben + 1;
            }
            return returnvalue;
        }

        /// <summary>
        /// A match of del_byte at ben consumes everything to the end of con, because con_offset is
        /// set to con.Length.
        /// </summary>
        public static ret_byteoperate bytes_Deleteend(byte[] con, int ben, byte[] del_byte)
        {
            ret_byteoperate returnvalue = new ret_byteoperate();
            if ((con.Length <= ben) || (del_byte == null))
            {
                return returnvalue;
            }
            if (!belnelix_byte_function.byte_icmp(con, ben, del_byte, del_byte.Length))
            {
                return returnvalue;
            }
            returnvalue.ret = 1;
            returnvalue.con_offset = con.Length;
            return returnvalue;
        }

        /// <summary>
        /// Like bytes_Deleteend, it consumes to the end of con on a match, but reports ret 2
        /// instead of 1.
        /// </summary>
        public static ret_byteoperate bytes_containbrank(byte[] con, int ben, byte[] del_byte)
        {
            ret_byteoperate returnvalue = new ret_byteoperate();
            if ((con.Length <= ben) || (del_byte == null))
            {
                return returnvalue;
            }
            if (!belnelix_byte_function.byte_icmp(con, ben, del_byte, del_byte.Length))
            {
                return returnvalue;
            }
            returnvalue.ret = 2;
            returnvalue.con_offset = con.Length;
            return returnvalue;
        }

        /// <summary>
        /// Like bytes_Delete, it consumes only del_byte, but reports ret 2 and has no exception for
        /// spaces.
        /// </summary>
        public static ret_byteoperate bytes_Deletefront(byte[] con, int ben, byte[] del_byte)
        {
            ret_byteoperate returnvalue = new ret_byteoperate();
            if ((con.Length <= ben) || (del_byte == null))
            {
                return returnvalue;
            }
            if (!belnelix_byte_function.byte_icmp(con, ben, del_byte, del_byte.Length))
            {
                return returnvalue;
            }
            returnvalue.ret = 2;
            returnvalue.con_offset = ben + del_byte.Length;
            return returnvalue;
        }

        /// <summary>
        /// Matches img_pre at ben, finds the img_parameter attribute inside that tag, reads its
        /// unquoted or quoted value, resolves it against parenturl and returns `&lt;img src="..."
        /// /&gt;&lt;br/&gt;` with ret 1. con_offset points just past the tag's closing '&gt;'.
        /// </summary>
        public static ret_byteoperate bytes_catchimg(byte[] con, int ben, byte[] img_pre, byte[] img_parameter, byte[] parenturl)
        {
            string oldgeturl = "";
            string s = Encoding.GetEncoding(936).GetString(img_pre);
            // img_pre may carry a filter after "&getonly_" (nine characters). For
            // "<img&getonly_abc", getonlypos is 4, oldgeturl becomes "abc" and img_pre becomes
            // "<img". The test is > 0, so a marker at position 0 is ignored.
            int getonlypos = s.IndexOf("&getonly_");
            if (getonlypos > 0)
            {
                oldgeturl = s.Substring(getonlypos + 9, (s.Length - getonlypos) - 9);
                img_pre = Encoding.GetEncoding(936).GetBytes(s.Substring(0, getonlypos));
            }
            ret_byteoperate returnvalue = new ret_byteoperate();
            try
            {
                if ((con.Length <= ben) || (img_pre == null))
                {
                    return returnvalue;
                }
                // A missing or empty attribute name falls back to "src".
                if (img_parameter == null)
                {
                    img_parameter = Encoding.GetEncoding(936).GetBytes("src");
                }
                if (img_parameter.Length == 0)
                {
                    img_parameter = Encoding.GetEncoding(936).GetBytes("src");
                }
                if (!belnelix_byte_function.byte_icmp(con, ben, img_pre, img_pre.Length))
                {
                    return returnvalue;
                }
                int seek = ben + img_pre.Length;
                // The loop runs until img_parameter matches at seek and the byte right after it
                // fails byte_if_char. Each pass either skips a group of bytes or advances one
                // byte, and returns the unfilled result at the tag's '>' or at the end of con.
                while (!belnelix_byte_function.byte_icmp(con, seek, img_parameter, img_parameter.Length) || belnelix_byte_function.byte_if_char(con[seek + img_parameter.Length]))
                {
                    // A run of bytes that pass byte_if_char is skipped whole, so the attribute
                    // name is only tested where such a run starts.
                    if (belnelix_byte_function.byte_if_char(con[seek]))
                    {
                        while (belnelix_byte_function.byte_if_char(con[seek]))
                        {
                            seek++;
                            if (seek >= con.Length)
                            {
                                return returnvalue;
                            }
                        }
                    }
                    else
                    {
                        // A quoted stretch is skipped as a unit only if its closing quote comes
                        // within 100 bytes and no '=' appears first. Otherwise seek goes back to
                        // the quote, which is then handled as an ordinary byte.
                        if (con[seek] == '"')
                        {
                            int quotestart = seek;
                            int quotelen = 0;
                            seek++;
                            bool notquote = false;
                            while (con[seek] != '"')
                            {
                                if (con[seek] == '=')
                                {
                                    seek = quotestart;
                                    notquote = true;
                                    break;
                                }
                                seek++;
                                quotelen++;
                                if ((seek >= con.Length) || (quotelen > 100))
                                {
                                    seek = quotestart;
                                    notquote = true;
                                    break;
                                }
                            }
                            if (!notquote)
                            {
                                seek++;
                                if (seek >= con.Length)
                                {
                                    return returnvalue;
                                }
                                continue;
                            }
                        }
                        // A parenthesised group up to 0x100 bytes long is passed over. seek stops
                        // on the ')', and the steps below then treat it as an ordinary byte.
                        if (con[seek] == '(')
                        {
                            int bracketstart = seek;
                            int bracketlen = 0;
                            while (con[seek] != ')')
                            {
                                seek++;
                                bracketlen++;
                                if ((seek >= con.Length) || (bracketlen > 0x100))
                                {
                                    seek = bracketstart;
                                    break;
                                }
                            }
                        }
                        // A nested tag whose '>' comes within 100 bytes is skipped whole, so its
                        // '>' does not end the search early. A longer one leaves taglen at 101 and
                        // falls through.
                        if (con[seek] == '<')
                        {
                            int tagstart = seek;
                            int taglen = 0;
                            while (con[seek] != '>')
                            {
                                seek++;
                                taglen++;
                                if ((seek >= con.Length) || (taglen > 100))
                                {
                                    seek = tagstart;
                                    break;
                                }
                            }
                            if (taglen <= 100)
                            {
                                seek++;
                                if (seek >= con.Length)
                                {
                                    return returnvalue;
                                }
                                continue;
                            }
                        }
                        // Reaching the tag's own '>' means the attribute is absent.
                        if (con[seek] == '>')
                        {
                            return returnvalue;
                        }
                        seek++;
                        if (seek >= con.Length)
                        {
                            return returnvalue;
                        }
                    }
                }
                // From the attribute name, the value is found by skipping to '=', then over
                // spaces, an optional opening quote and more spaces. A '>' before the '=' ends the
                // tag with no value.
                seek += img_parameter.Length;
                while (con[seek] != '=')
                {
                    if (con[seek] == '>')
                    {
                        return returnvalue;
                    }
                    seek++;
                    if (seek >= con.Length)
                    {
                        return returnvalue;
                    }
                }
                seek++;
                while (con[seek] == ' ')
                {
                    seek++;
                    if (seek >= con.Length)
                    {
                        return returnvalue;
                    }
                }
                if ((con[seek] == '"') || (con[seek] == '\''))
                {
                    seek++;
                    if (seek >= con.Length)
                    {
                        return returnvalue;
                    }
                }
                while (con[seek] == ' ')
                {
                    seek++;
                    if (seek >= con.Length)
                    {
                        return returnvalue;
                    }
                }
                // The value runs up to the first quote, '>', space or carriage return. start and
                // end bound it for the copy below.
                int start = seek;
                while ((((con[seek] != '"') && (con[seek] != '\'')) && ((con[seek] != '>') && (con[seek] != ' '))) && (con[seek] != '\r'))
                {
                    seek++;
                    if (seek >= con.Length)
                    {
                        return returnvalue;
                    }
                }
                int end = seek;
                // The rest of the tag is walked to its '>', passing over parenthesised groups and
                // nested tags up to 0x100 bytes, so con_offset lands after the real end of the
                // tag.
                while (con[seek] != '>')
                {
                    if (con[seek] == '(')
                    {
                        int bracketstart = seek;
                        int bracketlen = 0;
                        while (con[seek] != ')')
                        {
                            seek++;
                            bracketlen++;
                            if ((seek >= con.Length) || (bracketlen > 0x100))
                            {
                                seek = bracketstart;
                                break;
                            }
                        }
                    }
                    if (con[seek] == '<')
                    {
                        int tagstart = seek;
                        int taglen = 0;
                        while (con[seek] != '>')
                        {
                            seek++;
                            taglen++;
                            if ((seek >= con.Length) || (taglen > 0x100))
                            {
                                seek = tagstart;
                                break;
                            }
                        }
                    }
                    seek++;
                    if (seek >= con.Length)
                    {
                        return returnvalue;
                    }
                }
                // con_offset is set before the empty-value check, so an empty value still tells
                // the caller where the tag ends, while ret is left unset.
                returnvalue.con_offset = seek + 1;
                if (end == start)
                {
                    return returnvalue;
                }
                byte[] imageurl = new byte[end - start];
                // imageurl is filled by byte_upblankcopy from con between start and end.
                belnelix_byte_function.byte_upblankcopy(con, start, end, imageurl);
                for (int i = 0; i < imageurl.Length; i++)
                {
                    if (imageurl[i] == '\\')
                    {
                        imageurl[i] = (byte)'/';
                    }
                    // A ':' not preceded by 'P' or 'p' is read as a port, so "http:" is passed
                    // over. If bytetoint yields 8080 the address is kept; 0 or anything above
                    // 10000 rejects the image.
                    if (((imageurl[i] == ':') && ((i + 1) < imageurl.Length)) && ((imageurl[i - 1] != 'P') && (imageurl[i - 1] != 'p')))
                    {
                        int port = belnelix_byte_function.bytetoint(imageurl, i + 1);
                        if ((port == 0) || (port > 10000))
                        {
                            return returnvalue;
                        }
                    }
                }
                // Relative addresses are made absolute against parenturl. A null result, for an
                // empty address or a missing parent, rejects the image.
                byte[] result0 = bytes_addhttp(imageurl, parenturl);
                if (result0 == null)
                {
                    return returnvalue;
                }
                string istr = Encoding.GetEncoding(936).GetString(result0);
                // With a getonly filter, only resolved addresses that contain the filter text are
                // accepted.
                if (oldgeturl != "")
                {
                    if (istr.IndexOf(oldgeturl) == -1)
                    {
                        return returnvalue;
                    }
                }
                // The emitted markup carries only the resolved address and drops every other
                // attribute of the original tag.
                String str1 = "<img src=\"" + istr + "\" /><br/>";
                returnvalue.result = Encoding.GetEncoding(936).GetBytes(str1);
                returnvalue.ret = 1;
                return returnvalue;
            }
            catch
            {
                // Any exception, including a read past the end of con, yields the result built so
                // far. con_offset may already be set, but ret is only set on success.
                return returnvalue;
            }
        }

        /// <summary>
        /// Matches an "&lt;a" tag with an href at ben, walks its text up to "&lt;/a&gt;", and
        /// reports ret 1 with con_offset past "&lt;/a&gt;" when the text holds more than four
        /// two-byte characters. Any failure along the way returns the object as constructed.
        /// </summary>
        public static ret_byteoperate bytes_dellink(byte[] con, int ben)
        {
            ret_byteoperate returnvalue = new ret_byteoperate();
            byte[] starttag = Encoding.GetEncoding(936).GetBytes("<a");
            if (!belnelix_byte_function.byte_icmp(con, ben, starttag, starttag.Length))
            {
                return returnvalue;
            }
            byte[] attrname = Encoding.GetEncoding(936).GetBytes("href");
            int position = ben + starttag.Length;
            // href must appear before the tag's '>'. Parenthesised groups are skipped so a '>'
            // inside them does not end the tag.
            while (!belnelix_byte_function.byte_icmp(con, position, attrname, attrname.Length))
            {
                if (con[position] == '(')
                {
                    while (con[position] != ')')
                    {
                        position++;
                        if (position >= con.Length)
                        {
                            return returnvalue;
                        }
                    }
                }
                if (con[position] == '>')
                {
                    return returnvalue;
                }
                position++;
                if (position >= con.Length)
                {
                    return returnvalue;
                }
            }
            position += attrname.Length;
            while (con[position] != '=')
            {
                if (con[position] == '>')
                {
                    return returnvalue;
                }
                position++;
                if (position >= con.Length)
                {
                    return returnvalue;
                }
            }
            position++;
            while (con[position] == ' ')
            {
                position++;
                if (position >= con.Length)
                {
                    return returnvalue;
                }
            }
            if ((con[position] == '"') || (con[position] == '\''))
            {
                position++;
                if (position >= con.Length)
                {
                    return returnvalue;
                }
            }
            while (con[position] == ' ')
            {
                position++;
                if (position >= con.Length)
                {
                    return returnvalue;
                }
            }
            // Skips the href value, ending at a quote, '>' or space, like the value scan in
            // bytes_catchimg but without a carriage-return stop.
            while ((con[position] != '"') && (con[position] != '\'') && (con[position] != '>') && (con[position] != ' '))
            {
                position++;
                if (position >= con.Length)
                {
                    return returnvalue;
                }
            }
            // The rest of the opening tag is walked to its '>', again passing over parenthesised
            // groups.
            while (con[position] != '>')
            {
                if (con[position] == '(')
                {
                    while (con[position] != ')')
                    {
                        position++;
                        if (position >= con.Length)
                        {
                            return returnvalue;
                        }
                    }
                }
                position++;
                if (position >= con.Length)
                {
                    return returnvalue;
                }
            }
            position++;
            int count = 0;
            byte[] end = Encoding.GetEncoding(936).GetBytes("</a>");
            if (position >= con.Length)
            {
                return returnvalue;
            }
            // The link text is scanned to "</a>". A nested "<a" or "<img" aborts the whole match,
            // so links that wrap other links or images are never reported.
            while (!belnelix_byte_function.byte_icmp(con, position, end, end.Length))
            {
                if (belnelix_byte_function.byte_icmp(con, position, starttag, starttag.Length))
                {
                    return returnvalue;
                }
                if (belnelix_byte_function.byte_icmp(con, position, Encoding.GetEncoding(936).GetBytes("<img"), 4))
                {
                    return returnvalue;
                }
                // An inner tag is skipped up to its '>', and the byte test below then steps past
                // that '>' as a single-byte character.
                if (con[position] == '<')
                {
                    while (con[position] != '>')
                    {
                        position++;
                        if (position >= con.Length)
                        {
                            return returnvalue;
                        }
                    }
                }
                // Bytes above 0x80 are counted as two-byte characters and skipped with their trail
                // byte. ASCII text never adds to count.
                if (con[position] <= 0x80)
                {
                    position++;
                }
                else
                {
                    position += 2;
                    count++;
                }
                if (position >= con.Length)
                {
                    return returnvalue;
                }
            }
            // At least five two-byte characters are needed. Text with four yields ret 0 and leaves
            // the link in place.
            if (count > 4)
            {
                returnvalue.ret = 1;
                returnvalue.con_offset = position + end.Length;
            }
            else
            {
                returnvalue.ret = 0;
            }
            return returnvalue;
        }

        /// <summary>
        /// Lists every link catchurllist finds in con, resolved against parenturl, as a run of
        /// `&lt;a href&gt;` tags. An optional case-insensitive regex on each address filters the
        /// list.
        /// </summary>
        public static ret_byteoperate bytes_geturl(byte[] con, byte[] parenturl, byte[] Regexstr)
        {
            ret_byteoperate returnvalue = new ret_byteoperate();
            // ret 2 with con_offset at con.Length marks the whole buffer as consumed, and result
            // stands in for all of it.
            returnvalue.ret = 2;
            returnvalue.con_offset = con.Length;
            catchurllist cac = new catchurllist();
            cac.catchurl(con, parenturl);
            StringBuilder istr = new StringBuilder(1024);
            bool check = true;
            string str = Encoding.GetEncoding(936).GetString(Regexstr);
            // An empty pattern or one Regex cannot parse turns the filter off, so every link is
            // kept. r is only used when check is still true.
            if (str.Length == 0)
            {
                check = false;
            }
            Regex r = null;
            try
            {
                r = new Regex(str, RegexOptions.IgnoreCase);
            }
            catch
            {
                check = false;
            }
            foreach (urlinfo i in cac.urllist)
            {
                // The regex tests showurl(), so the label plays no part in filtering.
                if (check && !r.Match(i.showurl()).Success)
                {
                    continue;
                }
                istr.AppendFormat("<a href=\"{0}\">{1}</a>", i.showurl(), i.showlabel());
            }
            returnvalue.result = Encoding.GetEncoding(936).GetBytes(istr.ToString());
            return returnvalue;
        }

        /// <summary>
        /// Resolves url against the parent page address. It returns url unchanged when url begins
        /// with "http", null when either input is null or url is empty, and otherwise a new array
        /// joining a cut of parent with the relative part.
        /// </summary>
        public static byte[] bytes_addhttp(byte[] url, byte[] parent)
        {
            // url is passed through bytes_repalce with "&amp;" and "&" before any check.
            url = belnelix_byte_function.bytes_repalce(url, Encoding.GetEncoding(936).GetBytes("&amp;"), Encoding.GetEncoding(936).GetBytes("&"));
            byte[] returnvalue = null;
            if ((url == null) || (parent == null))
            {
                return returnvalue;
            }
            if (url.Length == 0)
            {
                return returnvalue;
            }
            int upstep = -1;
            byte[] http = Encoding.GetEncoding(936).GetBytes("http");
            int urlstart = 0;
            // upstep -1 marks "use as is": either url starts with "http", or bytes_findnum reports
            // fewer than two '/' in parent.
            if (belnelix_byte_function.byte_icmp(url, http, http.Length))
            {
                upstep = -1;
            }
            else if (belnelix_byte_function.bytes_findnum(parent, (byte)'/') < 2)
            {
                upstep = -1;
            }
            else
            {
                upstep = 0;
                int dotnum = 0;
                // Leading dots and slashes are consumed. Each "../" adds 1 to upstep, "./" adds
                // nothing, and a '/' with no dots before it sets upstep to 10, meaning the site
                // root. "../../img/a.gif" gives upstep 2, urlstart 6; "/img/a.gif" gives 10,
                // urlstart 1; "./a.gif" gives 0, urlstart 2.
                while ((url[urlstart] == '.') || (url[urlstart] == '/'))
                {
                    if (url[urlstart] == '.')
                    {
                        dotnum++;
                    }
                    else if (url[urlstart] == '/')
                    {
                        if (2 == dotnum)
                        {
                            upstep++;
                            dotnum = 0;
                        }
                        else if (0 == dotnum)
                        {
                            upstep = 10;
                        }
                        else
                        {
                            dotnum = 0;
                        }
                    }
                    urlstart++;
                    if (urlstart == url.Length)
                    {
                        break;
                    }
                }
            }
            // Absolute addresses are copied unchanged.
            if (upstep == -1)
            {
                returnvalue = new byte[url.Length];
                Array.Copy(url, returnvalue, url.Length);
            }
            else if (url[0] == '?')
            {
                int querypos = belnelix_byte_function.bytes_findbyte(parent, (byte)'?', 1);
                if (querypos == -1)
                {
                    querypos = parent.Length;
                }
                returnvalue = new byte[(querypos + url.Length) - urlstart];
                Array.Copy(parent, returnvalue, querypos);
                Array.Copy(url, urlstart, returnvalue, querypos, url.Length - urlstart);
            }
            else
            {
                int cutpos = parent.Length;
                if (belnelix_byte_function.bytes_findnum(parent, (byte)'/') > 2)
                {
                    int slashnum = belnelix_byte_function.bytes_findnum(parent, (byte)'/') - upstep;
                    if (slashnum <= 2)
                    {
                        slashnum = 3;
                    }
                    cutpos = belnelix_byte_function.bytes_findbyte(parent, (byte)'/', slashnum);
                    if (cutpos == -1)
                    {
                        cutpos = parent.Length;
                    }
                }
                // The extra byte holds the '/' put back between the cut parent and the relative
                // part, since the cut drops the slash itself.
                returnvalue = new byte[((cutpos + url.Length) - urlstart) + 1];
                Array.Copy(parent, returnvalue, cutpos);
                returnvalue[cutpos] = (byte)'/';
                Array.Copy(url, urlstart, returnvalue, cutpos + 1, url.Length - urlstart);
            }
            return returnvalue;
        }

        /// <summary>
        /// Returns only the double-byte characters with lead 0xb0–0xf7 and trail 0xa0 or above that
        /// lie outside tags, in order. Whole "&lt;anchor…&lt;/anchor&gt;" and "&lt;a …&lt;/a&gt;"
        /// blocks are dropped along with their text.
        /// </summary>
        public static byte[] html_get_straight_matter(byte[] con)
        {
            int len = con.Length;
            // The output can never be longer than the input, so betemp is sized to len and trimmed
            // to moveon at the end.
            byte[] betemp = new byte[len];
            int moveon = 0;
            try
            {
                byte[] tianjiaanchorqian = Encoding.ASCII.GetBytes("<anchor");
                byte[] tianjiaanchorhou = Encoding.ASCII.GetBytes("</anchor>");
                byte[] tianjiaafh = Encoding.ASCII.GetBytes("</a>");
                for (int i = 0; i < len; i++)
                {
                    // At a '<', the inner loop moves i to the end of the tag or block. If the tag
                    // never closes, i is left on the '<' and scanning resumes with the next byte
                    // as text.
                    if (con[i] == '<')
                    {
                        for (int moveonnext = i; moveonnext < len; moveonnext++)
                        {
                            if (con[moveonnext] == '>')
                            {
                                i = moveonnext;
                                break;
                            }
                            // An "<anchor" block is skipped through its "</anchor>". With no
                            // closing tag, i stays put and only the '<' is passed.
                            if (con[moveonnext] == tianjiaanchorqian[0])
                            {
                                if (belnelix_byte_function.byteifsame(con, moveonnext, tianjiaanchorqian, 0, tianjiaanchorqian.Length))
                                {
                                    for (int sm = moveonnext + tianjiaanchorqian.Length; sm < len; sm++)
                                    {
                                        if (con[sm] == tianjiaanchorhou[0])
                                        {
                                            if (belnelix_byte_function.byteifsame(con, sm, tianjiaanchorhou, 0, tianjiaanchorhou.Length))
                                            {
                                                i = (sm + tianjiaanchorhou.Length) - 1;
                                                break;
                                            }
                                        }
                                    }
                                    break;
                                }
                            }
                            // This test reads i, not moveonnext, so only a tag starting exactly
                            // "<a " is skipped with its text through "</a>". Other tags go on
                            // searching for '>'.
                            if ((i + 2) >= len || con[i + 1] != 'a')
                            {
                                continue;
                            }
                            if (con[i + 2] != ' ')
                            {
                                continue;
                            }
                            for (int sm = i + 3; sm < len; sm++)
                            {
                                if (con[sm] == tianjiaafh[0])
                                {
                                    if (belnelix_byte_function.byteifsame(con, sm, tianjiaafh, 0, tianjiaafh.Length))
                                    {
                                        i = (sm + tianjiaafh.Length) - 1;
                                        break;
                                    }
                                }
                            }
                            // The break ends the scan once "<a " was seen, whether or not "</a>"
                            // was found.
                            break;
                        }
                        continue;
                    }
                    // Single-byte characters, 0x80 included, are never copied.
                    if (con[i] <= 0x80)
                    {
                        continue;
                    }
                    if ((i + 1) >= len)
                    {
                        break;
                    }
                    // Only pairs inside the lead and trail bounds are kept. The trail test against
                    // 0xff always holds for a byte.
                    if ((con[i] >= 0xb0) && (con[i] <= 0xf7) && (con[i + 1] >= 160) && (con[i + 1] <= 0xff))
                    {
                        betemp[moveon] = con[i];
                        moveon++;
                        betemp[moveon] = con[i + 1];
                        moveon++;
                    }
                    // Any pair with a lead above 0x80 is skipped as a unit, kept or not, so a
                    // trail byte is never read as a lead.
                    i++;
                }
            }
            catch
            {
                // Any exception gives an empty array, not partial output.
                return new byte[0];
            }
            byte[] result = new byte[moveon];
            if (moveon > 0)
            {
                try
                {
                    Array.Copy(betemp, 0, result, 0, moveon);
                    return result;
                }
                catch
                {
                    return new byte[0];
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a set of the double-byte characters in con as a bitmap with one bit per
        /// lead/trail position. It holds presence only: order and repeat counts are lost, and a
        /// null input gives an all-clear map.
        /// </summary>
        public static byte[] html_get_character(byte[] con)
        {
            // 0x360 is 864 bytes, or 6912 bits: 72 lead values (0xb0–0xf7) times 96 trail values
            // (0xa0–0xff).
            byte[] result = new byte[0x360];
            Array.Clear(result, 0, result.Length);
            if (con == null)
            {
                return result;
            }
            try
            {
                int allleng = con.Length;
                for (int i = 0; i < allleng; i++)
                {
                    if (con[i] >= 0x81)
                    {
                        if ((i + 1) >= allleng)
                        {
                            break;
                        }
                        if ((con[i] >= 0xb0) && (con[i] <= 0xf7))
                        {
                            if (con[i + 1] >= 0xa0)
                            {
                                if (con[i + 1] <= 0xff)
                                {
                                    // qw numbers the character row by row. Lead 0xb0 with trail
                                    // 0xa1 gives qw 1, which sets bit 1 of byte 0. Lead 0xf7 with
                                    // trail 0xff gives 71 × 96 + 95 = 6911, which is bit 7 of byte
                                    // 863, the last bit.
                                    int qw = ((con[i] - 0xb0) * 0x60) + (con[i + 1] - 160);
                                    int bt = qw >> 3;
                                    int ew = qw % 8;
                                    ew = 1 << ew;
                                    result[bt] = (byte) (result[bt] | ew);
                                }
                            }
                        }
                        // A lead of 0x81 or above always takes its next byte with it, even when
                        // the pair is outside the mapped range.
                        i++;
                    }
                }
                return result;
            }
            catch
            {
                // An exception leaves no partial set behind.
                Array.Clear(result, 0, result.Length);
                return result;
            }
        }

        /// <summary>
        /// Reverses html_get_character: each set bit of an 864-byte map becomes one two-byte
        /// character, decoded as gb2312. Input of any other length, or any exception, gives null.
        /// </summary>
        public static string getCode(byte[] con)
        {
            try
            {
                int len = con.Length;
                if (len == 0x360)
                {
                    // 13824 bytes covers the worst case of all 6912 bits set, two bytes each.
                    byte[] bt = new byte[(len * 8) * 2];
                    int i = 0;
                    for (int g = 0; g < len; g++)
                    {
                        if (con[g] > 0)
                        {
                            int kk = con[g];
                            // Bits are tested from 7 down to 0 by subtracting powers of two, so
                            // characters come out in ascending byte order but from the highest bit
                            // down within each byte.
                            for (int j = 7; j >= 0; j--)
                            {
                                int pp = -1;
                                int k = (int) Math.Pow(2.0, j);
                                if (kk >= k)
                                {
                                    pp = j;
                                    kk -= k;
                                }
                                if (pp >= 0)
                                {
                                    // Each bit number is split back into row and column. Bit 1 of
                                    // byte 0 gives qw 1, then lead 0xb0 and trail 0xa1, the same
                                    // pair that set it.
                                    int qw = (g * 8) + pp;
                                    int qw1 = qw / 0x60;
                                    bt[i] = (byte) (qw1 + 0xb0);
                                    i++;
                                    int qw2 = qw % 0x60;
                                    bt[i] = (byte) (qw2 + 160);
                                    i++;
                                }
                            }
                        }
                    }
                    // Only the i bytes actually written are decoded.
                    return Encoding.GetEncoding("gb2312").GetString(bt, 0, i);
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true as soon as "&lt;?xml", "WAPFORUM" or "&lt;wml&gt;" appears anywhere in
        /// wapCon, compared byte for byte and case-sensitively. Any document with an XML
        /// declaration therefore counts.
        /// </summary>
        public static bool IfWap(byte[] wapCon)
        {
            bool returnvalue = false;
            try
            {
                byte[] start0 = Encoding.ASCII.GetBytes("<?xml");
                byte[] wapforum = Encoding.ASCII.GetBytes("WAPFORUM");
                byte[] end = Encoding.ASCII.GetBytes("<wml>");
                int iLeng = wapCon.Length;
                for (int i = 0; i < iLeng; i++)
                {
                    // returnvalue is reset at each position so a failed partial match does not
                    // carry over to the next offset.
                    returnvalue = false;
                    if (start0[0] == wapCon[i])
                    {
                        int l = 0;
                        while (l < start0.Length)
                        {
                            // A pattern that begins near the end of wapCon reads past it and
                            // throws before the length test applies, and the catch below turns
                            // that into false.
                            if ((wapCon[i + l] != start0[l]) || ((i + l) >= iLeng))
                            {
                                returnvalue = false;
                                break;
                            }
                            returnvalue = true;
                            l++;
                        }
                    }
                    if (returnvalue)
                    {
                        return returnvalue;
                    }
                    if (wapforum[0] == wapCon[i])
                    {
                        int l = 0;
                        while (l < wapforum.Length)
                        {
                            if ((wapCon[i + l] != wapforum[l]) || ((i + l) >= iLeng))
                            {
                                returnvalue = false;
                                break;
                            }
                            returnvalue = true;
                            l++;
                        }
                    }
                    if (returnvalue)
                    {
                        return returnvalue;
                    }
                    if (end[0] == wapCon[i])
                    {
                        int l = 0;
                        while (l < end.Length)
                        {
                            if ((wapCon[i + l] != end[l]) || ((i + l) >= iLeng))
                            {
                                returnvalue = false;
                                break;
                            }
                            returnvalue = true;
                            l++;
                        }
                    }
                    if (returnvalue)
                    {
                        return returnvalue;
                    }
                }
            }
            catch
            {
                // Any exception, a null array included, reports the content as not WAP.
                return false;
            }
            return returnvalue;
        }
    }
}
