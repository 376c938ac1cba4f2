namespace dalridor
{
    using System;
    using System.Management;
    using System.Text;
    using System.Text.RegularExpressions;

    public class html_operate
    {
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
            returnvalue.result = new byte[Replace.Length];
            Array.Copy(Replace, returnvalue.result, Replace.Length);
            return returnvalue;
        }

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
            if ((((del_byte.Length == 1) && (del_byte[0] == 0x20)) && ((ben > 0) && (ben < (con.Length - 1)))) && ((((con[ben - 1] >= 0x61) && (con[ben - 1] <= 0x7a)) || ((con[ben - 1] >= 0x41) && (con[ben - 1] <= 90))) && (((con[ben + 1] >= 0x61) && (con[ben + 1] <= 0x7a)) || ((con[ben + 1] >= 0x41) && (con[ben + 1] <= 90)))))
            {
                return returnvalue;
            }
            returnvalue.ret = 1;
            returnvalue.con_offset = ben + del_byte.Length;
            return returnvalue;
        }

        public static ret_byteoperate bytes_delall(byte[] con, int ben)
        {
            ret_byteoperate returnvalue = new ret_byteoperate();
            returnvalue.ret = 1;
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

        public static ret_byteoperate bytes_catchimg(byte[] con, int ben, byte[] img_pre, byte[] img_parameter, byte[] parenturl)
        {
            string oldgeturl = "";
            string s = Encoding.GetEncoding(0x3a8).GetString(img_pre);
            int sqlten = s.IndexOf("&getonly_");
            if (sqlten > 0)
            {
                oldgeturl = s.Substring(sqlten + 9, (s.Length - sqlten) - 9);
                img_pre = Encoding.GetEncoding(0x3a8).GetBytes(s.Substring(0, sqlten));
            }
            ret_byteoperate returnvalue = new ret_byteoperate();
            try
            {
                if ((con.Length <= ben) || (img_pre == null))
                {
                    return returnvalue;
                }
                if (img_parameter == null)
                {
                    img_parameter = Encoding.GetEncoding(0x3a8).GetBytes("src");
                }
                if (img_parameter.Length == 0)
                {
                    img_parameter = Encoding.GetEncoding(0x3a8).GetBytes("src");
                }
                if (!belnelix_byte_function.byte_icmp(con, ben, img_pre, img_pre.Length))
                {
                    return returnvalue;
                }
                int tmon = ben + img_pre.Length;
                while (!belnelix_byte_function.byte_icmp(con, tmon, img_parameter, img_parameter.Length) || belnelix_byte_function.byte_if_char(con[tmon + img_parameter.Length]))
                {
                    if (belnelix_byte_function.byte_if_char(con[tmon]))
                    {
                        while (belnelix_byte_function.byte_if_char(con[tmon]))
                        {
                            tmon++;
                            if (tmon >= con.Length)
                            {
                                return returnvalue;
                            }
                        }
                    }
                    else
                    {
                        if (con[tmon] == 0x22)
                        {
                            int qwtwpk = tmon;
                            int pktwqw = 0;
                            tmon++;
                            bool qptwpk = false;
                            while (con[tmon] != 0x22)
                            {
                                if (con[tmon] == 0x3d)
                                {
                                    tmon = qwtwpk;
                                    qptwpk = true;
                                    break;
                                }
                                tmon++;
                                pktwqw++;
                                if ((tmon >= con.Length) || (pktwqw > 100))
                                {
                                    tmon = qwtwpk;
                                    qptwpk = true;
                                    break;
                                }
                            }
                            if (!qptwpk)
                            {
                                tmon++;
                                if (tmon >= con.Length)
                                {
                                    return returnvalue;
                                }
                                continue;
                            }
                        }
                        if (con[tmon] == 40)
                        {
                            int htweb = tmon;
                            int qptj = 0;
                            while (con[tmon] != 0x29)
                            {
                                tmon++;
                                qptj++;
                                if ((tmon >= con.Length) || (qptj > 0x100))
                                {
                                    tmon = htweb;
                                    break;
                                }
                            }
                        }
                        if (con[tmon] == 60)
                        {
                            int qwp = tmon;
                            int oip = 0;
                            while (con[tmon] != 0x3e)
                            {
                                tmon++;
                                oip++;
                                if ((tmon >= con.Length) || (oip > 100))
                                {
                                    tmon = qwp;
                                    break;
                                }
                            }
                            if (oip <= 100)
                            {
                                tmon++;
                                if (tmon >= con.Length)
                                {
                                    return returnvalue;
                                }
                                continue;
                            }
                        }
                        if (con[tmon] == 0x3e)
                        {
                            return returnvalue;
                        }
                        tmon++;
                        if (tmon >= con.Length)
                        {
                            return returnvalue;
                        }
                    }
                }
                tmon += img_parameter.Length;
                while (con[tmon] != 0x3d)
                {
                    if (con[tmon] == 0x3e)
                    {
                        return returnvalue;
                    }
                    tmon++;
                    if (tmon >= con.Length)
                    {
                        return returnvalue;
                    }
                }
                tmon++;
                while (con[tmon] == 0x20)
                {
                    tmon++;
                    if (tmon >= con.Length)
                    {
                        return returnvalue;
                    }
                }
                if ((con[tmon] == 0x22) || (con[tmon] == 0x27))
                {
                    tmon++;
                    if (tmon >= con.Length)
                    {
                        return returnvalue;
                    }
                }
                while (con[tmon] == 0x20)
                {
                    tmon++;
                    if (tmon >= con.Length)
                    {
                        return returnvalue;
                    }
                }
                int start = tmon;
                while ((((con[tmon] != 0x22) && (con[tmon] != 0x27)) && ((con[tmon] != 0x3e) && (con[tmon] != 0x20))) && (con[tmon] != 13))
                {
                    tmon++;
                    if (tmon >= con.Length)
                    {
                        return returnvalue;
                    }
                }
                int end = tmon;
                while (con[tmon] != 0x3e)
                {
                    if (con[tmon] == 40)
                    {
                        int qwtwpk = tmon;
                        int pktwqw = 0;
                        while (con[tmon] != 0x29)
                        {
                            tmon++;
                            pktwqw++;
                            if ((tmon >= con.Length) || (pktwqw > 0x100))
                            {
                                tmon = qwtwpk;
                                break;
                            }
                        }
                    }
                    if (con[tmon] == 60)
                    {
                        int htweb = tmon;
                        int qptj = 0;
                        while (con[tmon] != 0x3e)
                        {
                            tmon++;
                            qptj++;
                            if ((tmon >= con.Length) || (qptj > 0x100))
                            {
                                tmon = htweb;
                                break;
                            }
                        }
                    }
                    tmon++;
                    if (tmon >= con.Length)
                    {
                        return returnvalue;
                    }
                }
                returnvalue.con_offset = tmon + 1;
                if (end == start)
                {
                    return returnvalue;
                }
                byte[] imageurl = new byte[end - start];
                belnelix_byte_function.byte_upblankcopy(con, start, end, imageurl);
                for (int i = 0; i < imageurl.Length; i++)
                {
                    if (imageurl[i] == 0x5c)
                    {
                        imageurl[i] = 0x2f;
                    }
                    if (((imageurl[i] == 0x3a) && ((i + 1) < imageurl.Length)) && ((imageurl[i - 1] != 80) && (imageurl[i - 1] != 0x70)))
                    {
                        int fortiway = belnelix_byte_function.bytetoint(imageurl, i + 1);
                        if ((fortiway == 0) || (fortiway > 0x2710))
                        {
                            return returnvalue;
                        }
                    }
                }
                byte[] result0 = bytes_addhttp(imageurl, parenturl);
                if (result0 == null)
                {
                    return returnvalue;
                }
                string istr = Encoding.GetEncoding(0x3a8).GetString(result0);
                if (oldgeturl != "")
                {
                    if (istr.IndexOf(oldgeturl) == -1)
                    {
                        return returnvalue;
                    }
                }
                String str1 = "<img src=\"" + istr + "\" /><br/>";
                returnvalue.result = Encoding.GetEncoding(0x3a8).GetBytes(str1);
                returnvalue.ret = 1;
                return returnvalue;
            }
            catch
            {
                return returnvalue;
            }
        }

        public static ret_byteoperate bytes_dellink(byte[] con, int ben)
        {
            ret_byteoperate returnvalue = new ret_byteoperate();
            byte[] A = Encoding.GetEncoding(0x3a8).GetBytes("<a");
            if (!belnelix_byte_function.byte_icmp(con, ben, A, A.Length))
            {
                return returnvalue;
            }
            byte[] B = Encoding.GetEncoding(0x3a8).GetBytes("href");
            int C = ben + A.Length;
            while (!belnelix_byte_function.byte_icmp(con, C, B, B.Length))
            {
                if (con[C] == 40)
                {
                    while (con[C] != 0x29)
                    {
                        C++;
                        if (C >= con.Length)
                        {
                            return returnvalue;
                        }
                    }
                }
                if (con[C] == 0x3e)
                {
                    return returnvalue;
                }
                C++;
                if (C >= con.Length)
                {
                    return returnvalue;
                }
            }
            C += B.Length;
            while (con[C] != 0x3d)
            {
                if (con[C] == 0x3e)
                {
                    return returnvalue;
                }
                C++;
                if (C >= con.Length)
                {
                    return returnvalue;
                }
            }
            C++;
            while (con[C] == 0x20)
            {
                C++;
                if (C >= con.Length)
                {
                    return returnvalue;
                }
            }
            if ((con[C] == 0x22) || (con[C] == 0x27))
            {
                C++;
                if (C >= con.Length)
                {
                    return returnvalue;
                }
            }
            while (con[C] == 0x20)
            {
                C++;
                if (C >= con.Length)
                {
                    return returnvalue;
                }
            }
            while ((con[C] != 0x22) && (con[C] != 0x27) && (con[C] != 0x3e) && (con[C] != 0x20))
            {
                C++;
                if (C >= con.Length)
                {
                    return returnvalue;
                }
            }
            while (con[C] != 0x3e)
            {
                if (con[C] == 40)
                {
                    while (con[C] != 0x29)
                    {
                        C++;
                        if (C >= con.Length)
                        {
                            return returnvalue;
                        }
                    }
                }
                C++;
                if (C >= con.Length)
                {
                    return returnvalue;
                }
            }
            C++;
            int count = 0;
            byte[] end = Encoding.GetEncoding(0x3a8).GetBytes("</a>");
            if (C >= con.Length)
            {
                return returnvalue;
            }
            while (!belnelix_byte_function.byte_icmp(con, C, end, end.Length))
            {
                if (belnelix_byte_function.byte_icmp(con, C, Encoding.GetEncoding(0x3a8).GetBytes("<a"), 2))
                {
                    return returnvalue;
                }
                if (belnelix_byte_function.byte_icmp(con, C, Encoding.GetEncoding(0x3a8).GetBytes("<img"), 4))
                {
                    return returnvalue;
                }
                if (con[C] == 60)
                {
                    while (con[C] != 0x3e)
                    {
                        C++;
                        if (C >= con.Length)
                        {
                            return returnvalue;
                        }
                    }
                }
                if (con[C] <= 0x80)
                {
                    C++;
                }
                else
                {
                    C += 2;
                    count++;
                }
                if (C >= con.Length)
                {
                    return returnvalue;
                }
            }
            if (count > 4)
            {
                returnvalue.ret = 1;
                returnvalue.con_offset = C + 4;
            }
            else
            {
                returnvalue.ret = 0;
            }
            return returnvalue;
        }

        public static ret_byteoperate bytes_geturl(byte[] con, byte[] parenturl, byte[] Regexstr)
        {
            ret_byteoperate returnvalue = new ret_byteoperate();
            returnvalue.ret = 2;
            returnvalue.con_offset = con.Length;
            catchurllist cac = new catchurllist();
            cac.catchurl(con, parenturl);
            StringBuilder istr = new StringBuilder(0x400);
            bool check = true;
            string str = Encoding.GetEncoding(0x3a8).GetString(Regexstr);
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
                if (check && !r.Match(i.showurl()).Success)
                {
                    continue;
                }
                istr.AppendFormat("<a href=\"{0}\">{1}</a>", i.showurl(), i.showlabel());
            }
            returnvalue.result = Encoding.GetEncoding(0x3a8).GetBytes(istr.ToString());
            return returnvalue;
        }

        public static byte[] bytes_addhttp(byte[] url, byte[] parent)
        {
            url = belnelix_byte_function.bytes_repalce(url, Encoding.GetEncoding(0x3a8).GetBytes("&amp;"), Encoding.GetEncoding(0x3a8).GetBytes("&"));
            byte[] returnvalue = null;
            if ((url == null) || (parent == null))
            {
                return returnvalue;
            }
            if (url.Length == 0)
            {
                return returnvalue;
            }
            int ststep = -1;
            byte[] http = Encoding.GetEncoding(0x3a8).GetBytes("http");
            int kkin = 0;
            if (belnelix_byte_function.byte_icmp(url, http, http.Length))
            {
                ststep = -1;
            }
            else if (belnelix_byte_function.bytes_findnum(parent, 0x2f) < 2)
            {
                ststep = -1;
            }
            else
            {
                ststep = 0;
                int jkjk = 0;
                while ((url[kkin] == 0x2e) || (url[kkin] == 0x2f))
                {
                    if (url[kkin] == 0x2e)
                    {
                        jkjk++;
                    }
                    else if (url[kkin] == 0x2f)
                    {
                        if (2 == jkjk)
                        {
                            ststep++;
                            jkjk = 0;
                        }
                        else if (0 == jkjk)
                        {
                            ststep = 10;
                        }
                        else
                        {
                            jkjk = 0;
                        }
                    }
                    kkin++;
                    if (kkin == url.Length)
                    {
                        break;
                    }
                }
            }
            if (ststep == -1)
            {
                returnvalue = new byte[url.Length];
                Array.Copy(url, returnvalue, url.Length);
            }
            else if (url[0] == 0x3f)
            {
                int khdip = belnelix_byte_function.bytes_findbyte(parent, 0x3f, 1);
                if (khdip == -1)
                {
                    khdip = parent.Length;
                }
                returnvalue = new byte[(khdip + url.Length) - kkin];
                Array.Copy(parent, returnvalue, khdip);
                Array.Copy(url, kkin, returnvalue, khdip, url.Length - kkin);
            }
            else
            {
                int kkdip = parent.Length;
                if (belnelix_byte_function.bytes_findnum(parent, 0x2f) > 2)
                {
                    int qwkk = belnelix_byte_function.bytes_findnum(parent, 0x2f) - ststep;
                    if (qwkk <= 2)
                    {
                        qwkk = 3;
                    }
                    kkdip = belnelix_byte_function.bytes_findbyte(parent, 0x2f, qwkk);
                    if (kkdip == -1)
                    {
                        kkdip = parent.Length;
                    }
                }
                returnvalue = new byte[((kkdip + url.Length) - kkin) + 1];
                Array.Copy(parent, returnvalue, kkdip);
                returnvalue[kkdip] = 0x2f;
                Array.Copy(url, kkin, returnvalue, kkdip + 1, url.Length - kkin);
            }
            return returnvalue;
        }

        public static byte[] html_get_straight_matter(byte[] con)
        {
            int len = con.Length;
            byte[] betemp = new byte[len];
            int moveon = 0;
            try
            {
                byte[] tianjiaanchorqian = Encoding.ASCII.GetBytes("<anchor");
                byte[] tianjiaanchorhou = Encoding.ASCII.GetBytes("</anchor>");
                byte[] tianjiaafh = Encoding.ASCII.GetBytes("</a>");
                for (int i = 0; i < len; i++)
                {
                    if (con[i] == 0x3c)
                    {
                        for (int moveonnext = i; moveonnext < len; moveonnext++)
                        {
                            if (con[moveonnext] == 0x3e)
                            {
                                i = moveonnext;
                                break;
                            }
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
                            if (con[i + 1] != 0x61)
                            {
                                continue;
                            }
                            if (con[i + 2] != 0x20)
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
                            break;
                        }
                        continue;
                    }
                    if (con[i] <= 0x80)
                    {
                        continue;
                    }
                    if ((i + 1) >= len)
                    {
                        break;
                    }
                    if ((con[i] >= 0xb0) && (con[i] <= 0xf7) && (con[i + 1] >= 160) && (con[i + 1] <= 0xff))
                    {
                        betemp[moveon] = con[i];
                        moveon++;
                        betemp[moveon] = con[i + 1];
                        moveon++;
                    }
                    i++;
                }
            }
            catch
            {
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

        public static byte[] html_get_character(byte[] con)
        {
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
                        if ((con[i] >= 0xb0) && (con[i] <= 0xf7))
                        {
                            if (con[i + 1] >= 0xa0)
                            {
                                if (con[i + 1] <= 0xff)
                                {
                                    int qw = ((con[i] - 0xb0) * 0x60) + (con[i + 1] - 160);
                                    int bt = qw >> 3;
                                    int ew = qw % 8;
                                    ew = ((int) 1) << ew;
                                    result[bt] = (byte) (result[bt] | ew);
                                }
                            }
                        }
                        i++;
                    }
                }
                return result;
            }
            catch
            {
                Array.Clear(result, 0, result.Length);
                return result;
            }
        }

        public static string getCode(byte[] con)
        {
            try
            {
                int len = con.Length;
                if (len == 0x360)
                {
                    byte[] bt = new byte[(len * 8) * 2];
                    int i = 0;
                    for (int g = 0; g < len; g++)
                    {
                        if (con[g] > 0)
                        {
                            int kk = con[g];
                            for (int j = 7; j >= 0; j--)
                            {
                                int pp = -1;
                                int k = (int) Math.Pow(2.0, (double) j);
                                if (kk >= k)
                                {
                                    pp = j;
                                    kk -= k;
                                }
                                if (pp >= 0)
                                {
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
                    return Encoding.GetEncoding("gb2312").GetString(bt, 0, i);
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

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
                    returnvalue = false;
                    if (start0[0] == wapCon[i])
                    {
                        int l = 0;
                        while (l < start0.Length)
                        {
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
                return false;
            }
            return returnvalue;
        }
    }
}
