using System;
using System.Collections.Generic;
using System.Text;

namespace dalridor
{

    /// <summary>
    /// 处理规则一个
    /// </summary>
    public class operate_single
    {
        /// <summary>
        /// 操作类型
        /// 1 删除标签
        /// 2 替换
        /// 3 向后删除
        /// 4 抓取图片
        /// 5 向前删除
        /// 6 向后含标签
        /// 7 删除前段内容
        /// 8 删除所有连接
        /// 9 抓取链接
        /// 10 删除所有
        /// </summary>
        int operater_style;
        /// <summary>
        /// 操作的前置标签
        /// </summary>
        byte[] operate_prefix;
        /// <summary>
        /// 操作的后置标签
        /// 抓取图片时为#时相对地址 @时为绝对地址
        /// </summary>
        byte[] operate_prostfix;
        /// <summary>
        /// 操作优先
        /// </summary>
        public int operate_pri;
        /// <summary>
        /// 是否起作用
        /// 0 为不起作用
        /// 1 为起作用
        /// </summary>
        public int in_operation;
        /// <summary>
        /// 应用次数
        /// </summary>
        public int operate_inure_num;
        /// <summary>
        /// 最后应用时间
        /// </summary>
        public string last_operate_time;


        /// <summary>
        /// 显示要处理的类型
        /// 1 删除标签
        /// 2 替换
        /// 3 向后删除
        /// 4 抓取图片
        /// 5 向前删除
        /// 6 向后含标签
        /// 7 删除前段内容
        /// 8 删除所有连接
        /// 9 抓取连接
        /// 10删除所有
        /// </summary>
        public int show_operater_style()
        {
            return operater_style;
        }
        /// <summary>
        /// 显示prefix
        /// </summary>
        public string show_prefix()
        {
            if (operate_prefix != null)
                return Encoding.GetEncoding(936).GetString(operate_prefix);
            else
                return "";
        }
        /// <summary>
        /// 显示prostfix
        /// </summary>
        /// <returns></returns>
        public string show_prostfix()
        {
            if (operate_prostfix != null)
                return Encoding.GetEncoding(936).GetString(operate_prostfix);
            else
                return "";
        }

        /// <summary>
        /// 绑定的数据源，用于定时硬件
        /// </summary>
        public string bindingurl = "";

        /// <summary>
        /// 操作构造
        /// </summary>
        /// <param name="style">操作样式</param>
        /// <param name="prefix">以前要替换的内容</param>
        /// <param name="prostfix">以后要替换的内容</param>
        public operate_single(int style, byte[] prefix, byte[] prostfix)
        {
            operater_style = style;
            operate_prefix = new byte[prefix.Length];
            Array.Copy(prefix, operate_prefix, prefix.Length);
            operate_prostfix = new byte[prostfix.Length];
            Array.Copy(prostfix, operate_prostfix, prostfix.Length);

            operate_pri = 0;

            in_operation = 1;

            operate_inure_num = 0;
            DateTime t = DateTime.Now;
            last_operate_time = t.ToString("d");
        }
        /// <summary>
        /// 更改处理类型
        /// </summary>
        public void operate_change(int style, string prefix, string prostfix)
        {
            operater_style = style;
            operate_prefix = Encoding.GetEncoding(936).GetBytes(prefix);
            operate_prostfix = Encoding.GetEncoding(936).GetBytes(prostfix);
        }
        /// <summary>
        /// 改变权值
        /// </summary>
        /// <param name="pri"></param>
        public void change_pri(int pri)
        {
            operate_pri = pri;
        }

        public override string ToString()
        {
            string ret = "操作类型:{0}\n操作前缀:{1}\n操作后缀:{2}\n操作优先:{3}\n" +
                "是否引用：{4}\n应用次数：{5}\n应用时间：{6}\n";

            ret = String.Format(ret, operater_style,
                Encoding.GetEncoding(936).GetString(operate_prefix), Encoding.GetEncoding(936).GetString(operate_prostfix)
                , operate_pri, in_operation, operate_inure_num, last_operate_time);

            return ret;
        }
        /// <summary>
        /// 处理分割字符串
        /// </summary>
        /// <param name="con">字符串</param>
        /// <param name="ben">开始位置</param>
        /// <param name="parenturl">父网址</param>
        /// <param name="ifchangetime">是否修改操作时间</param>
        /// <returns></returns>
        public ret_byteoperate dealwith(byte[] con, int ben, byte[] parenturl, bool ifchangetime)
        {
            ret_byteoperate ret;
            switch (operater_style)
            {
                //删除标签
                case 1:
                    {
                        ret = html_operate.bytes_Delete_Prefix_Postfix(con, ben, operate_prefix, operate_prostfix);
                        break;
                    }
                //替换
                case 2:
                    {
                        ret = html_operate.bytes_LookUp_Replace(con, ben, operate_prefix, operate_prostfix);
                        break;
                    }
                //向后删除
                case 3:
                    {
                        ret = html_operate.bytes_Delete(con, ben, operate_prefix);
                        break;
                    }
                //抓取图片
                case 4:
                    {
                        ret = html_operate.bytes_catchimg(con, ben, operate_prefix, operate_prostfix, parenturl);
                        break;
                    }
                //向前删除
                case 5:
                    {
                        ret = html_operate.bytes_Deleteend(con, ben, operate_prefix);
                        break;
                    }
                //向后含标签
                case 6:
                    {
                        ret = html_operate.bytes_containbrank(con, ben, operate_prefix);
                        break;
                    }
                //删除前段内容
                case 7:
                    {
                        ret = html_operate.bytes_Deletefront(con, ben, operate_prefix);
                        break;
                    }
                //删除所有连接
                case 8:
                    {
                        ret = html_operate.bytes_dellink(con, ben);
                        break;
                    }
                //抓取链接
                case 9:
                    {
                        ret = html_operate.bytes_geturl(con, parenturl, operate_prefix);
                        break;
                    }
                //删除所有
                case 10:
                    {
                        ret = html_operate.bytes_delall(con, ben);
                        break;
                    }
                default:
                    {
                        ret = new ret_byteoperate();
                        break;
                    }

            }

            if (ret.ret >= 1)
            {
                operate_inure_num++;
                DateTime t = DateTime.Now;
                if (ifchangetime)
                    last_operate_time = t.ToString("d");
            }

            return ret;
        }
        /// <summary>
        /// 抓取分割字符串
        /// </summary>
        /// <param name="con">字符串</param>
        /// <param name="ben">开始位置</param>
        /// <returns></returns>
        public ret_stringoperate catchcon(string con, int ben, bool ifchangetime)
        {
            //转换是否加前置后置否每次向后查找等标志值
            if (operater_style < 128)
                return new ret_stringoperate();
            bool containpre = false;
            bool containpost = false;
            bool multi = false;
            bool getnext = false;
            if ((operater_style & 0x0001) > 0)
                multi = true;
            if ((operater_style & 0x0002) > 0)
                containpre = true;
            if ((operater_style & 0x0004) > 0)
                containpost = true;
            if ((operater_style & 0x0008) > 0)
                getnext = true;

            //分割字符串
            ret_stringoperate ret = belnelix_distill_function.catchcontent(con, ben,
                Encoding.GetEncoding(936).GetString(operate_prefix), Encoding.GetEncoding(936).GetString(operate_prostfix),
                containpre, containpost, multi);

            //若不要求向后递进返回变化位置
            if (!getnext)
                ret.con_offset = 0;

            if (ret.ret > 0)
            {
                operate_inure_num++;
                DateTime t = DateTime.Now;
                if (ifchangetime)
                {
                    last_operate_time = t.ToString("d");
                }
            }

            return ret;
        }

        /// <summary>
        /// 分割出url
        /// </summary>
        /// <param name="con">字符串</param>
        /// <param name="parenturl">父网址</param>
        /// <param name="sourceurl">源网址</param>
        /// <returns></returns>
        public ret_stringoperate multiurl(string con, byte[] parenturl,byte[] sourceurl, bool ifchangetime)
        {
            ret_stringoperate ret;
            //转换是否加前置后置否每次向后查找等标志值
            switch (operater_style)
            {
                case 1:
                    {
                        ret = belnelix_distill_function.getmultiurl(con, Encoding.GetEncoding(936).GetString(operate_prefix),
                               Encoding.GetEncoding(936).GetString(operate_prostfix), parenturl, false);
                        break;
                    }
                case 2:
                    {
                        ret = belnelix_distill_function.getmultiurl(con, Encoding.GetEncoding(936).GetString(operate_prefix),
                               Encoding.GetEncoding(936).GetString(operate_prostfix), parenturl, true);
                        break;
                    }
                case 3:
                    {
                        ret = belnelix_distill_function.getmultiurlfromvar(con, Encoding.GetEncoding(936).GetString(operate_prefix),
                               Encoding.GetEncoding(936).GetString(operate_prostfix), Encoding.GetEncoding(936).GetString(sourceurl),1);
                        break;
                    }
                case 4:
                    {
                        ret = belnelix_distill_function.getmultiurlfromvar(con, Encoding.GetEncoding(936).GetString(operate_prefix),
                               Encoding.GetEncoding(936).GetString(operate_prostfix), Encoding.GetEncoding(936).GetString(sourceurl),2);
                        break;
                    }
                case 5:
                    {
                        ret = belnelix_distill_function.getmultiurlnext(con, Encoding.GetEncoding(936).GetString(operate_prefix),
                              Encoding.GetEncoding(936).GetString(parenturl));
                        break;
                    }
                case 6:
                    {
                        ret = belnelix_distill_function.getmultimadenexturl(con, operate_prefix,
                              Encoding.GetEncoding(936).GetString(operate_prostfix), Encoding.GetEncoding(936).GetString(parenturl));
                        break;
                    }
                default:
                    {
                        ret = new ret_stringoperate();
                        break;
                    }
            }

            if (ret.ret >= 1)
            {
                operate_inure_num++;
                DateTime t = DateTime.Now;
                if (ifchangetime)
                {
                    last_operate_time = t.ToString("d");
                }
            }

            return ret;
        }

        /// <summary>
        /// 编码自身，解码用
        /// </summary>
        /// <returns></returns>
        public byte[] madetobyte()
        {
            belnelix_classsave_function save = new belnelix_classsave_function();

            save.addsingle("operater_style", BitConverter.GetBytes(operater_style));
            save.addsingle("operate_prefix", operate_prefix);
            save.addsingle("operate_prostfix", operate_prostfix);
            save.addsingle("operate_pri", BitConverter.GetBytes(operate_pri));
            save.addsingle("in_operation", BitConverter.GetBytes(in_operation));
            save.addsingle("last_operate_time", Encoding.GetEncoding(936).GetBytes(last_operate_time));
            save.addsingle("bindingurl", Encoding.GetEncoding(936).GetBytes(bindingurl));
            return save.makebyte();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public operate_single()
        {
        }

        /// <summary>
        /// 用字节数组解码初始化
        /// </summary>
        /// <param name="con">字节数组</param>
        /// <returns>返回操作是否成功</returns>
        public bool operate_init(byte[] con)
        {
            belnelix_classsave_function save = new belnelix_classsave_function();
            save.initfrombyte(con);


            bool ret = true;
            int cnt = save.find("operater_style", 0);
            if (cnt == -1)
            {
                operater_style = 0;
                ret = false;
            }
            else
            {
                operater_style = BitConverter.ToInt32(save.savelist[cnt].con, 0);
            }

            cnt = save.find("operate_prefix", 0);
            if (cnt == -1)
            {
                operate_prefix = new byte[0];
            }
            else
            {
                operate_prefix = new byte[save.savelist[cnt].con.Length];
                Array.Copy(save.savelist[cnt].con, operate_prefix, save.savelist[cnt].con.Length);
            }

            cnt = save.find("operate_prostfix", 0);
            if (cnt == -1)
            {
                operate_prostfix = new byte[0];
            }
            else
            {
                operate_prostfix = new byte[save.savelist[cnt].con.Length];
                Array.Copy(save.savelist[cnt].con, operate_prostfix, save.savelist[cnt].con.Length);
            }

            cnt = save.find("operate_pri", 0);
            if (cnt == -1)
            {
                operate_pri = 0;
                ret = false;
            }
            else
            {
                operate_pri = BitConverter.ToInt32(save.savelist[cnt].con, 0);
            }

            cnt = save.find("in_operation", 0);
            if (cnt == -1)
            {
                in_operation = 0;
                ret = false;
            }
            else
            {
                in_operation = BitConverter.ToInt32(save.savelist[cnt].con, 0);
            }

            cnt = save.find("last_operate_time", 0);
            if (cnt == -1)
            {
                last_operate_time = "";
                ret = false;
            }
            else
            {
                DateTime t = DateTime.Parse(Encoding.GetEncoding(936).GetString(save.savelist[cnt].con));
                last_operate_time = t.ToString("d");
            }

            cnt = save.find("bindingurl", 0);
            if (cnt == -1)
            {
                bindingurl = "";
            }
            else
            {
                bindingurl = Encoding.GetEncoding(936).GetString(save.savelist[cnt].con);
            }


            return ret;
        }

        /// <summary>
        /// 验证是否是当前规则
        /// </summary>
        /// <param name="prefix">prefix</param>
        /// <param name="prostfix">prostfix</param>
        /// <returns></returns>
        public bool checksame(string prefix, string prostfix)
        {
            string pre, postfix;
            if (operate_prefix == null)
                pre = null;
            else
                pre = Encoding.GetEncoding(936).GetString(operate_prefix);

            if (operate_prostfix == null)
                postfix = null;
            else
                postfix = Encoding.GetEncoding(936).GetString(operate_prostfix);

            if (pre == prefix && postfix == prostfix)
                return true;
            else
                return false;

        }

        /// <summary>
        /// 查找行是否包含当前正则
        /// </summary>
        /// <param name="prefix">正则</param>
        /// <returns></returns>
        public bool find_prefix(string prefix)
        {
            if (operate_prefix != null)
            {
                string pre = Encoding.GetEncoding(936).GetString(operate_prefix);
                if (pre.IndexOf(prefix) >= 0)
                {
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// 添加绑定 url
        /// </summary>
        /// <param name="url"></param>
        public void addbingingurl(string url)
        {
            
        }

    }

    /// <summary>
    /// 一个任务的多个字符操作集合
    /// </summary>
    public class operate_gather
    {
        /// <summary>
        /// 过滤样式
        /// 1 废弃标签组
        /// 2 也是str
        /// 3 多个url分离
        /// 4 也是str
        /// 5 循环
        /// </summary>
        public int gatherstyle;
        public List<operate_single> opreates;

        //清除应用数
        public void clearnum()
        {
            foreach (operate_single operate in opreates)
            {
                operate.operate_inure_num = 0;
            }
        }

        //清空内容
        public void clear()
        {
            opreates.Clear();
        }


        /// <summary>
        /// 顺序
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private static int Comparepri(operate_single x, operate_single y)
        {
            return x.operate_pri.CompareTo(y.operate_pri);
        }

        /// <summary>
        /// 构造
        /// </summary>
        public operate_gather(int style)
        {
            opreates = new List<operate_single>();
            gatherstyle = style;
        }
        /// <summary>
        /// 添加一条过滤
        /// </summary>
        /// <param name="single">单条过滤</param>
        public void add_operate(operate_single single)
        {
            opreates.Insert(0, single);
        }

        /// <summary>
        /// ret_stringoperate
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string ret = "";

            foreach (operate_single single in opreates)
            {
                ret += "---------------------------\n";
                ret += single.ToString();
                ret += "---------------------------\n";
            }

            return ret;
        }

        /// <summary>
        /// 执行搜索多个url，循环则为循环数字
        /// </summary>
        /// <param name="str">源</param>
        /// <param name="parenturl">父地址</param>
        /// <returns></returns>
        public ret_stringoperate operaterun(string str, int ben,  byte[] parenturl, byte[] sourceurl, int circlenum, bool ifchangetime)
        {
            ret_stringoperate ret = new ret_stringoperate();
            if (gatherstyle == 3)
            {
                //遍历所有规则
                for (int i = 0; i < opreates.Count; i++)
                {
                    operate_single oper = opreates[i];

                    //过滤不在起作用的规则
                    if (oper.in_operation == 0)
                        continue;
                    //整个字符串只运算 一个多个url的方式
                    if (circlenum > 0 && oper.show_operater_style() != 5)
                    {
                        continue;
                    }
                    ret = oper.multiurl(str, parenturl,sourceurl, ifchangetime);
                    if (ret.ret != 0)
                        break;
                }
            }

            return ret;
        }

        /// <summary>
        /// 对一个字符串运行这个过滤器
        /// 包括截取字符串带颜色的标签等
        /// </summary>
        /// <param name="str">用于操作的字符串</param>
        /// <param name="ben">操作的字符串的开始处理位置</param>
        /// <param name="parenturl">本url</param>
        /// <returns></returns>
        public ret_stringoperate operaterun(string str, int ben, byte[] parenturl, bool ifchangetime)
        {
            foreach (operate_single operate in opreates)
            {
                operate.operate_inure_num = 0;
            }

            ret_stringoperate ret = new ret_stringoperate();



            if (gatherstyle == 1)
            {
            #region 废弃标签组
            //获取该字符串的byte流
            byte[] con = Encoding.GetEncoding(936, new System.Text.EncoderReplacementFallback(""), 
                new System.Text.DecoderReplacementFallback("(error)")).GetBytes(str);


            StringBuilder buffer = new StringBuilder(con.Length);
            //循环处理这个internet网页
            for (int i = 0; i < con.Length; )
            {
                bool ifi = false;
                //该字符的编码是否找到处理规则
                for (int j = 0; j < opreates.Count; j++)
                {
                    operate_single oper = opreates[j];

                    //过滤不在起作用的规则
                    if (oper.in_operation != 1)
                        continue;

                    ret_byteoperate ret2 = oper.dealwith(con, i, parenturl, ifchangetime);

                    //替换使用
                    if (ret2.ret == 1)
                    {
                        if(ret2.result!=null)
                            buffer.Append(Encoding.GetEncoding(936).GetString(ret2.result));
                        i = ret2.con_offset;
                        ifi = true;
                        break;
                    }
                    //去掉前段的所有字节
                    if (ret2.ret == 2)
                    {
                        buffer.Remove(0, buffer.Length);
                        if (ret2.result != null)
                            buffer.Append(Encoding.GetEncoding(936).GetString(ret2.result));
                        i = ret2.con_offset;
                        ifi = true;
                        break;
                    }
                }

                //没有那个字节
                //ifi只是有运算字符的标志，并不表示运算的位数
                if (ifi)
                    continue;

                if (con[i] > 128)
                {
                    buffer.Append(Encoding.GetEncoding(936).GetString(con, i, 2));
                    i += 2;
                }
                else
                {
                    if (con[i] == 32)
                    {
                        if (i >= 1 && con[i - 1] != 32)
                            buffer.Append(Encoding.GetEncoding(936).GetString(con, i, 1));
                    }
                    else if (con[i] > 32)
                        buffer.Append(Encoding.GetEncoding(936).GetString(con, i, 1));
                    i++;
                }
            }
            ret.ret = 1;
            ret.con_offset = con.Length;
            ret.result = buffer.ToString();
            #endregion
            }
            else if (gatherstyle == 2)
            {
                #region 截取字符标签组
                //循环处理这个internet网页
                    //该字符的编码是否找到处理规则
                    for (int j = 0; j < opreates.Count; j++)
                    {
                        operate_single oper = opreates[j];

                        //过滤掉不再起作用的规则
                        if (oper.in_operation != 1)
                            continue;

                        ret = oper.catchcon(str, ben, ifchangetime);
                        if (ret.ret >= 1)     //循环处理输出
                            break;
                    }
                #endregion
            }
            
            return ret;
        }
        /// <summary>
        /// 编码自身，解码用
        /// </summary>
        /// <returns></returns>
        public byte[] madetobyte()
        {
            belnelix_classsave_function save = new belnelix_classsave_function();

            for (int i = 0; i < opreates.Count; i++)
            {
                save.addsingle("rule", opreates[i].madetobyte());
            }

            return save.makebyte();
        }
        /// <summary>
        /// 循环初始化内容
        /// </summary>
        /// <param name="con">字节数组</param>
        /// <returns></returns>
        public int init(byte[] con)
        {
            opreates.Clear();
            belnelix_classsave_function save = new belnelix_classsave_function();
            save.initfrombyte(con);
            int cnt = 0;
            int beg = save.find("rule", cnt);
            int retcnt = 0;
            while (beg >= 0)
            {
                operate_single current1 = new operate_single();
                current1.operate_init(save.savelist[beg].con);
                opreates.Add(current1);

                cnt = beg + 1;
                beg = save.find("rule", cnt);
                retcnt++;
            }

            return retcnt;
        }

        /// <summary>
        /// check规则是否重复
        /// </summary>
        /// <param name="prefix">前标签</param>
        /// <param name="prostfix">后标签</param>
        /// <param name="position">位置</param>
        /// <returns></returns>
        public bool checksame(string prefix, string prostfix, int position)
        {
            int beg = 0;
            foreach (operate_single single in opreates)
            {
                if (position == beg)
                {
                    beg++;
                    continue;
                }
                beg++;
                if (single.checksame(prefix, prostfix))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 绑定数据源 至 使用的
        /// </summary>
        /// <param name="url"></param>
        public void addbingingurl(string url)
        {
            foreach (operate_single single in opreates)
            {
                if (single.operate_inure_num > 0)
                {
                    if (single.bindingurl == "")
                        single.bindingurl = url;
                }
            }
        }

        /// <summary>
        /// 把绑定的数据源增加至list中
        /// </summary>
        /// <param name="lists"></param>
        public void showbingurl(bingurllist lists)
        {
            foreach (operate_single single in opreates)
            {
                lists.addurl(single.bindingurl);
            }
        }
    }

}
