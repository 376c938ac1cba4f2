/*
 * Converts GBK (code page 936) encoded HTML text into a string for WML-style markup. It scans the
 * bytes once, left to right, and at each position picks a replacement and how many bytes to
 * consume. Both methods share one core: listed named and numeric entities become literal
 * characters, and already-escaped forms like &amp; keep their ampersand so they pass through. Bare
 * ampersands and hyphens become full-width forms, angle brackets and quotes become XML entities,
 * and long space runs are trimmed. htmltowmlcontent also passes a few tags through and accepts any
 * alphanumeric entity name.
 */
using System.Text;

namespace dalridor
{
    public class belnelix_htmltowml
    {
        /// <summary>
        /// Every branch advances i by the bytes it consumed, so the loop ends once i reaches or
        /// passes the length. Returns an empty string for null input and for an empty array.
        /// </summary>
        public static string htmltowmltitle(byte[] content)
        {
            if (content == null) return "";
            StringBuilder tmp = new StringBuilder(content.Length);
            int i = 0;
            for (; i < content.Length; )
            {
                // Patterns are tried in order and the first match wins, so a longer form must come
                // before its prefix: &nbsp; is tried before &nbsp so the semicolon is consumed,
                // and &#149; before the general &# case.
                if (content[i] == '&')
                {
                    if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&nbsp;"), 6))
                    {
                        tmp.Append('　');
                        i += 6;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&bull;"), 6))
                    {
                        tmp.Append('·');
                        i += 6;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&nbsp"), 5))
                    {
                        tmp.Append('　');
                        i += 5;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&shy;"), 5))
                    {
                        i += 5;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&#149;"), 6))
                    {
                        tmp.Append('·');
                        i += 6;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&#"), 2))//数字
                    {
                        int k = i + 2;
                        bool flag = true;
                        // An empty reference, &# directly before ';' or at the very end, is
                        // rejected here because the loop below would not run.
                        if (k >= content.Length || content[k] == ';')
                        {
                            flag = false;
                        }
                        // k walks toward the first ';'. Any non-digit clears flag, and reaching
                        // the end clears it too, so a reference with no closing ';' is never kept.
                        while (k < content.Length && content[k] != ';')
                        {
                            if (content[k] < '0' || content[k] > '9') //不为数字
                                flag = false;
                            k++;
                            if (k >= content.Length)
                            {
                                flag = false;
                                break;
                            }
                        }
                        if (flag)
                        {
                            tmp.Append("&");
                            i++;
                        }
                        else
                        {
                            tmp.Append("＆");
                            i++;
                        }
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&apos;"), 6))
                    {
                        tmp.Append('&');
                        i += 1;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&quot;"), 6))
                    {
                        tmp.Append('&');
                        i += 1;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&amp;"), 5))
                    {
                        tmp.Append('&');
                        i += 1;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&lt;"), 4))
                    {
                        tmp.Append('&');
                        i += 1;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&gt;"), 4))
                    {
                        tmp.Append('&');
                        i += 1;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&shy;"), 5))
                    {
                        tmp.Append('&');
                        i += 1;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&ldquo;"), 7))
                    {
                        tmp.Append('“');
                        i += 7;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&middot;"), 8))
                    {
                        tmp.Append('·');
                        i += 8;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&rdquo;"), 7))
                    {
                        tmp.Append('”');
                        i += 7;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&mdash;"), 7))
                    {
                        tmp.Append('—');
                        i += 7;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&Oslash;"), 8))
                    {
                        i += 8;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&lsquo;"), 7))
                    {
                        tmp.Append('‘');
                        i += 7;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&rsquo;"), 7))
                    {
                        tmp.Append('’');
                        i += 7;
                    }
                    else
                    {
                        tmp.Append('＆');
                        i += 1;
                    }
                }
                else if (content[i] == '<')
                {
                    tmp.Append("&lt;");
                    i += 1;
                }
                else if (content[i] == '>')
                {
                    tmp.Append("&gt;");
                    i += 1;
                }
                else if (content[i] == '\'')
                {
                    tmp.Append("&apos;");
                    i++;
                }
                else if (content[i] == '"')
                {
                    tmp.Append("&quot;");
                    i++;
                }
                else if (content[i] == ' ')
                {
                    if (i + 2 >= content.Length || content[i + 1] != ' ' || content[i + 2] != ' ')
                        tmp.Append("　");
                    i += 1;
                }
                else if (content[i] == '-')
                {
                    tmp.Append("－");
                    i += 1;
                }
                else
                {
                    // A byte up to 128 is decoded alone. A higher byte is taken as the lead byte
                    // of a two-byte GBK character and decoded with the next byte, so i moves by 2.
                    if (content[i] <= 128)
                    {
                        tmp.Append(Encoding.GetEncoding(936).GetString(content, i, 1));
                        i += 1;
                    }
                    else
                    {
                        tmp.Append(Encoding.GetEncoding(936).GetString(content, i, 2));
                        i += 2;
                    }
                }
            }
            return tmp.ToString();
        }
        /// <summary>
        /// Same scan as htmltowmltitle with more entities: &amp;reg; is dropped, and &amp;rarr;,
        /// &amp;raquo; and &amp;hellip; are mapped. It also keeps '&amp;' before any alphanumeric
        /// entity name and copies a few tags verbatim instead of escaping their '&lt;'.
        /// </summary>
        public static string htmltowmlcontent(byte[] content)
        {
            if (content == null) return "";
            StringBuilder tmp = new StringBuilder(content.Length);
            int i = 0;
            for (; i < content.Length; )
            {
                if (content[i] == '&')
                {
                    if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&nbsp;"), 6))
                    {
                        tmp.Append('　');
                        i += 6;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&bull;"), 6))
                    {
                        tmp.Append('·');
                        i += 6;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&nbsp"), 5))
                    {
                        tmp.Append('　');
                        i += 5;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&shy;"), 5))
                    {
                        i += 5;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&#149;"), 6))
                    {
                        tmp.Append('·');
                        i += 6;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&#"), 2))//数字
                    {
                        int k = i + 2;
                        bool flag = true;
                        if (k >= content.Length || content[k] == ';')
                        {
                            flag = false;
                        }
                        while (k < content.Length && content[k] != ';')
                        {
                            if (content[k] < '0' || content[k] > '9') //不为数字
                                flag = false;
                            k++;
                            if (k >= content.Length)
                            {
                                flag = false;
                                break;
                            }
                        }
                        if (flag)
                        {
                            tmp.Append("&");
                            i++;
                        }
                        else
                        {
                            tmp.Append("＆");
                            i++;
                        }
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&apos;"), 6))
                    {
                        tmp.Append('&');
                        i += 1;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&quot;"), 6))
                    {
                        tmp.Append('&');
                        i += 1;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&amp;"), 5))
                    {
                        tmp.Append('&');
                        i += 1;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&lt;"), 4))
                    {
                        tmp.Append('&');
                        i += 1;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&gt;"), 4))
                    {
                        tmp.Append('&');
                        i += 1;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&shy;"), 5))
                    {
                        tmp.Append('&');
                        i += 1;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&ldquo;"), 7))
                    {
                        tmp.Append('“');
                        i += 7;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&reg;"), 5))
                    {
                        i += 5;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&middot;"), 8))
                    {
                        tmp.Append('·');
                        i += 8;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&rarr;"), 6))
                    {
                        tmp.Append('→');
                        i += 6;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&raquo;"), 7))
                    {
                        tmp.Append('»');
                        i += 7;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&rdquo;"), 7))
                    {
                        tmp.Append('”');
                        i += 7;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&mdash;"), 7))
                    {
                        tmp.Append('—');
                        i += 7;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&hellip;"), 8))
                    {
                        tmp.Append('…');
                        i += 8;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&Oslash;"), 8))
                    {
                        i += 8;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&lsquo;"), 7))
                    {
                        tmp.Append('‘');
                        i += 7;
                    }
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("&rsquo;"), 7))
                    {
                        tmp.Append('’');
                        i += 7;
                    }
                    else
                    {
                        int k = i + 1;
                        bool flag = true;
                        if (k >= content.Length)
                            flag = false;
                        else if (content[k] == ';')
                        {
                            flag = false;
                        }
                        else
                        {
                            // The loop stops at the first ';', at the first byte outside 0-9, a-z
                            // and A-Z, or at the end of the array, and only the end and bad-byte
                            // stops clear flag.
                            while (content[k] != ';')
                            {
                                if (content[k] < '0' || content[k] > '9')
                                    if (content[k] < 'a' || content[k] > 'z')
                                        if (content[k] < 'A' || content[k] > 'Z')
                                        {
                                            flag = false;
                                            break;
                                        }
                                k++;
                                if (k >= content.Length)
                                {
                                    flag = false;
                                    break;
                                }
                                if (content[k] == ';')
                                    break;
                            }
                        }
                        if (flag)
                        {
                            tmp.Append("&");
                            i++;
                        }
                        else
                        {
                            tmp.Append('＆');
                            i += 1;
                        }
                    }
                }
                else if (content[i] == '<')
                {
                    //遇到<下一个是br标签替换
                    if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("<br/>"), 5))
                    {
                        // Only the exact spelling <br/> is copied and its five bytes consumed.
                        // <br> or <br /> fall to the last branch and are escaped.
                        tmp.Append("<br/>");
                        i += 5;
                    }
                    //遇到<下一个是文字开始，则继续循环读图片文字text
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("<!--hh_text_begin-->"), 20))
                    {
                        // The 20-byte marker comment <!--hh_text_begin--> is passed through whole.
                        tmp.Append("<!--hh_text_begin-->");
                        i += 20;
                    }
                    //遇到<下一个是产品图片
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("<img src="), 9))
                    {
                        // j scans for the tag's '>'. A '<' first, or the end of input, means the
                        // tag is unclosed, and then only the '<' is escaped.
                        int j = i + 9;
                        bool flag = false;
                        for (; j < content.Length; j++)
                        {
                            if (content[j] == '<')
                            {
                                flag = false;
                                break;
                            }
                            else if (content[j] == '>')
                            {
                                flag = true;
                                break;
                            }
                        }
                        if (flag)
                        {
                            // j moves past '>' so the span covers the whole tag. The span is
                            // decoded as GBK and appended unescaped, and i jumps past '>'.
                            // Example: for <img src=a.gif> i advances by 15.
                            j++;
                            string result = Encoding.GetEncoding(936).GetString(content, i, j - i);
                            tmp.Append(result);
                            i += j - i;
                        }
                        else
                        {
                            tmp.Append("&lt;");
                            i += 1;
                        }
                    }
                    //遇到<下一个是a href则保留这个a标签
                    else if (belnelix_byte_function.byte_cmp(content, i, Encoding.GetEncoding(936).GetBytes("<a href="), 8))
                    {
                        // The first </a> anywhere after the prefix is sought, without stopping at
                        // other tags, so everything up to it, nested markup included, is copied as
                        // the link.
                        int j = i + 8;
                        bool flag = true;
                        for (; j < content.Length; j++)
                        {
                            //寻找</a>
                            if (belnelix_byte_function.byte_cmp(content, j, Encoding.GetEncoding(936).GetBytes("</a>"), 4))
                            {
                                flag = false;
                                break;
                            }
                        }
                        //没找到结尾则输出&lt;
                        if (flag)
                        {
                            tmp.Append("&lt;");
                            i += 1;
                        }
                        else
                        {
                            // j points at the '<' of </a>; adding 4 moves it past the '>', so the
                            // copied span runs from <a href= through </a> inclusive.
                            j += 4;
                            //为了通用性加入换行
                            tmp.Append(Encoding.GetEncoding(936).GetString(content, i, j - i));
                            tmp.Append("<br/>");
                            i = j;
                        }
                    }
                    else
                    {
                        // Any other '<' is escaped, and the tag's remaining characters are then
                        // handled one by one, so its closing '>' becomes &gt;.
                        tmp.Append("&lt;");
                        i += 1;
                    }
                }
                else if (content[i] == '>')
                {
                    tmp.Append("&gt;");
                    i += 1;
                }
                else if (content[i] == '\'')
                {
                    tmp.Append("&apos;");
                    i++;
                }
                else if (content[i] == '"')
                {
                    tmp.Append("&quot;");
                    i += 1;
                }
                else if (content[i] == ' ')
                {
                    if (i + 2 >= content.Length || content[i + 1] != ' ' || content[i + 2] != ' ')
                        tmp.Append("　");
                    i += 1;
                }
                else if (content[i] == '-')
                {
                    tmp.Append("－");
                    i += 1;
                }
                else
                {
                    // Same single- or double-byte GBK decoding as in htmltowmltitle.
                    if (content[i] <= 128)
                    {
                        tmp.Append(Encoding.GetEncoding(936).GetString(content, i, 1));
                        i += 1;
                    }
                    else
                    {
                        tmp.Append(Encoding.GetEncoding(936).GetString(content, i, 2));
                        i += 2;
                    }
                }
            }
            return tmp.ToString();
        }
    }
}
