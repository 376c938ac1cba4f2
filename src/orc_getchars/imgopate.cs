/*
 * Finds image links in page text, downloads them, keeps those that pass a size check, saves each
 * under a timestamped .gif name and loads it into an imgcharlist through loadimg. getimgurl drives
 * this: catchcontent cuts out each matching tag, bytes_catchimgorcimg pulls out its src link and
 * completes it against parenturl, findurl drops repeats, then each listed entry is downloaded,
 * checked, saved by autosave and loaded. The list is kept as a record of named byte entries from
 * belnelix_classsave_function, which savetofile gzips behind four 0xff bytes and loadfromfile
 * reads back. All strings use code page 936.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using dalridor;

namespace orc_getchars
{


    /// <summary>
    /// 一个图片
    /// </summary>
    public class orcimg
    {
        /// <summary>
        /// Used by imglists.findurl as the exact key for repeats; for images loaded from disk it
        /// holds the file path instead of a link.
        /// </summary>
        public String imgurl;//图片地址，RSS地址        
        /// <summary>
        /// Full path returned by autosave, or null when saving failed; deltempimg and locadgain use
        /// it only when downloadsuc is true.
        /// </summary>
        public String imgsavefilename;//下载的文件名，save.hkw保存的文件名        
        public Boolean downloadsuc;//是否下载成功        
        /// <summary>
        /// Created empty in the constructor and filled by loadimg or init; it is never replaced, so
        /// init writes into this same instance.
        /// </summary>
        public imgcharlist book_img;//读取的图片        
        public orcimg()
        {
            imgurl = "";
            imgsavefilename = "";
            downloadsuc = false;
            book_img = new imgcharlist();
        }
        /// <summary>
        /// Writes the four fields as named entries; init looks them up by these exact names, so
        /// renaming one here stops saved data from being read. The bool takes one byte from
        /// BitConverter.
        /// </summary>
        public byte[] madetobyte()
        {
            belnelix_classsave_function sa = new belnelix_classsave_function();
            sa.addsingle("imgurl", Encoding.GetEncoding(936).GetBytes(imgurl));
            sa.addsingle("imgsavefilename", Encoding.GetEncoding(936).GetBytes(imgsavefilename));
            sa.addsingle("downloadsuc", BitConverter.GetBytes(downloadsuc));
            sa.addsingle("book_img", book_img.madetobyte());
            return sa.makebyte();
        }
        /// <summary>
        /// A missing imgurl, downloadsuc or book_img entry makes the result false, but the
        /// remaining fields are still read; a missing imgsavefilename just becomes an empty string.
        /// A field whose entry is absent keeps its current value.
        /// </summary>
        public Boolean init(byte[] con)
        {
            Boolean ret = true;
            belnelix_classsave_function sa = new belnelix_classsave_function();
            sa.initfrombyte(con);
            //imgurl
            Int32 i = sa.find("imgurl", 0);
            if (i == -1)
            {                
                ret = false;
            }
            else
            {
                imgurl = Encoding.GetEncoding(936).GetString(sa.savelist[i].con);
            }
            //imgsavefilename
            i = sa.find("imgsavefilename", 0);
            if (i == -1)
            {                
                imgsavefilename = "";
            }
            else
            {
                imgsavefilename = Encoding.GetEncoding(936).GetString(sa.savelist[i].con);
            }
            //downloadsuc
            i = sa.find("downloadsuc", 0);
            if (i == -1)
            {                
                ret = false;
            }
            else
            {
                downloadsuc = BitConverter.ToBoolean(sa.savelist[i].con, 0);
            }
            //charlist
            i = sa.find("book_img", 0);
            if (i == -1)
            {                
                ret = false;
            }
            else
            {
                book_img.init(sa.savelist[i].con);
            }            
            return ret;
        }        
    }
    /// <summary>
    /// Holds the images of one page together with the page address used to complete relative links.
    /// </summary>
    public class imglists
    {
        public List<orcimg> imglist;        

        /// <summary>
        /// Set by getimgurl when a download fails both tries, and cleared at the start of each
        /// getimgurl call.
        /// </summary>
        public Boolean warning;//图片过大可能是广告
        /// <summary>
        /// Base address for completing links in bytes_catchimgorcimg; set by getimgurl and saved
        /// with the list.
        /// </summary>
        String parenturl = "";//图片地址，RSS地址


        /// <summary>
        /// Each image becomes its own entry under the repeated name imglist, in list order, so init
        /// can rebuild the order by searching forward from the last hit.
        /// </summary>
        public byte[] madetobyte()
        {
            belnelix_classsave_function sa = new belnelix_classsave_function();
            for (Int32 i = 0; i < imglist.Count; i++)
            {
                sa.addsingle("imglist", imglist[i].madetobyte());                
            }
            sa.addsingle("warning", BitConverter.GetBytes(warning));
            sa.addsingle("parenturl", Encoding.GetEncoding(936).GetBytes(parenturl));                        
            return sa.makebyte();
        }
        /// <summary>
        /// Clears the list first, so a bad record leaves it partly or wholly empty. Each imglist
        /// entry is searched from one past the previous hit, and entries whose orcimg.init returns
        /// false are dropped without changing the result. Only a missing warning entry makes the
        /// result false; a missing parenturl becomes an empty string. loadfromfile uses this result
        /// to decide whether to try decompressing.
        /// </summary>
        public Boolean init(byte[] con)
        {
            Boolean ret = true;
            imglist.Clear();
            belnelix_classsave_function sa = new belnelix_classsave_function();
            sa.initfrombyte(con);
            Int32 pos = 0;
            Int32 i = sa.find("imglist", pos);
            while (i >= 0)
            {
                orcimg temp = new orcimg();
                if (temp.init(sa.savelist[i].con) == true)
                {
                    imglist.Add(temp);
                }
                pos = i + 1;
                i = sa.find("imglist", pos);
            }                        
            
            i = sa.find("warning", 0);
            if (i == -1)
            {                
                ret = false;
            }
            else
            {
                warning = BitConverter.ToBoolean(sa.savelist[i].con, 0);
            }

            i = sa.find("parenturl", 0);
            if (i == -1)
            {                
                parenturl = "";
            }
            else
            {
                parenturl = Encoding.GetEncoding(936).GetString(sa.savelist[i].con);
            }
            return ret;
        }


        //查找相同url，返回true或是false
        public Boolean findurl(String url)
        {
            // Exact, case-sensitive string comparison over the whole list, so links that differ
            // only in case or a trailing slash count as different.
            Boolean ret = false;
            foreach (orcimg temp in imglist)
            {
                if (temp.imgurl == url)
                    return true;
            }
            return ret;
        }

        //构造函数
        public imglists()
        {
            imglist = new List<orcimg>();
            warning = false;
        }
        //从字节中取得img
        public static ret_byteoperate bytes_catchimgorcimg(byte[] con, Int32 ben,byte[] img_pre,byte[] img_parameter
            ,byte[] parenturl)
        {
            // Parses one tag starting at ben: img_pre must match there, then the attribute named
            // img_parameter (src when null) is searched, its value cut out, checked and completed
            // against parenturl. On success ret is 1, result holds the link bytes and con_offset
            // points just past the tag's closing '>'.
            ret_byteoperate ret = new ret_byteoperate();
            if (con.Length <= ben)
                return ret;

            if (img_pre == null)
                return ret;
            if (img_parameter == null)
                img_parameter = Encoding.GetEncoding(936).GetBytes("src");

            // A mismatch at ben returns at once with ret as constructed.
            if (belnelix_byte_function.byte_icmp(con, ben, img_pre, img_pre.Length) == false)
                return ret;
            Int32 seek = ben + img_pre.Length;
            // Parenthesized runs and nested <...> runs are jumped over whole so a name inside them
            // is not taken for the attribute; reaching a '>' outside them means the tag has no
            // such attribute.
            while (belnelix_byte_function.byte_icmp(con, seek, img_parameter, img_parameter.Length) == false)
            {
                if (con[seek] == '(')
                {
                    while (con[seek] != ')')
                    {
                        seek++;
                        if (seek >= con.Length)
                            return ret;
                    }
                }
                if (con[seek] == '<')
                {
                    while (con[seek] != '>')
                    {
                        seek++;
                        if (seek >= con.Length)
                            return ret;
                    }
                }
                if (con[seek] == '>')
                    return ret;
                seek++;
                if (seek >= con.Length)
                    return ret;
            }
            // After the name, skip to '=', then spaces and at most one opening quote; a '>' before
            // '=' means the attribute has no value.
            seek = seek + img_parameter.Length;
            while (con[seek] != '=')
            {
                if (con[seek] == '>')
                    return ret;
                seek++;
                if (seek >= con.Length)
                    return ret;
            }
            seek++;
            while (con[seek] == ' ')
            {
                seek++;
                if (seek >= con.Length)
                    return ret;
            }
            if (con[seek] == '"' || con[seek] == '\'')
            {
                seek++;
                if (seek >= con.Length)
                    return ret;
            }
            while (con[seek] == ' ')
            {
                seek++;
                if (seek >= con.Length)
                    return ret;
            }
            // The value runs up to the first quote, '>' or space, so an unquoted value ends at a
            // space and a quoted one at its closing quote.
            Int32 st_pos = seek;
            //判断捕获字符串
            while (con[seek] != '"' && con[seek] != '\'' && con[seek] != '>' &&
                 con[seek] != ' ')
            {
                seek++;
                if (seek >= con.Length)
                    return ret;
            }
            // The rest of the tag up to its '>' is skipped with the same parenthesis and
            // nested-tag rule, so the caller's next search starts after this tag.
            Int32 la_pos = seek;
            while (con[seek] != '>')
            {
                if (con[seek] == '(')
                {
                    while (con[seek] != ')')
                    {
                        seek++;
                        if (seek >= con.Length)
                            return ret;
                    }
                }
                if (con[seek] == '<')
                {
                    while (con[seek] != '>')
                    {
                        seek++;
                        if (seek >= con.Length)
                            return ret;
                    }
                }
                seek++;
                if (seek >= con.Length)
                    return ret;
            }
            // con_offset is set before the empty check, so an empty value still tells the caller
            // where the tag ended.
            ret.con_offset = seek + 1;
            if (la_pos == st_pos)//过滤空的
                return ret;
            //处理url   el_url el_pic            
            Byte[] mycon = new Byte[la_pos - st_pos];
            belnelix_byte_function.byte_upblankcopy(con, st_pos, la_pos, mycon);
            for (Int32 i = 0; i < mycon.Length; i++)
            {
                if (mycon[i] == '\\')
                    mycon[i] = (byte)'/';
                if (mycon[i] == ':' && i + 1 < mycon.Length)
                {
                    if (mycon[i - 1] != 'P' && mycon[i - 1] != 'p')
                    {
                        Int32 port = belnelix_byte_function.bytetoint(mycon, i + 1);
                        if (port != 0 && port <= 30000)
                            return ret;
                    }
                }
            }
            // bytes_addhttp completes the link against parenturl; the result is turned into a
            // string and back with the same code page.
            String got = Encoding.GetEncoding(936).GetString(html_operate.bytes_addhttp(mycon, parenturl));//处理后的新的url
            ret.result = Encoding.GetEncoding(936).GetBytes(got);
            ret.ret = 1;
            return ret;
        }

        //捕获图片到imageOCR列表，返回捕获图片的个数，字符串
        //maxpicsize最大图片的大小，图片过大可能是广告，过滤，若太大提示
        //threshold_color程序响应最低色度，
        //belnelix_http web,强制刷新更新
        /// <summary>
        /// 从字符串belnelix_http web,强制刷新更新
        /// </summary>
        /// <param name="content">字符串</param>
        /// <param name="threshold_color">色彩处理</param>
        /// <param name="ignore0"></param>
        /// <param name="maxcharweight">最大宽度</param>
        /// <param name="maxcharheight">最大高度</param>
        /// <param name="picsavepath">图片目录</param>
        /// <returns></returns>
        public Int32 getimgurl(String url,String content, belnelix_http download, Int32 threshold_color,
            Boolean ignore0, Int32 maxcharweight, Int32 maxcharheight,String picsavepath)
        {
            // The list is not cleared: links already in it still count as repeats, and those
            // entries are downloaded again below.
            Int32 ret = 0;
            warning = false;
            parenturl =url;//将主地址添加进去               

            Int32 seek = 0;
            while (true)//查找图片地址放入列表，下载在下个函数
            {
                // The start pattern matches <img or <IMG only when gif or jpg appears before the
                // next '>', and the end pattern runs from .gif or .jpg to that '>'. A result of 1
                // is a found tag, -1 a piece to step past at con_offset, and anything else ends
                // the scan.
                ret_stringoperate gotmpstr = belnelix_distill_function.catchcontent(content,
                    seek, "<img(?=[^>]*?gif)|<IMG(?=[^>]*?gif)|<img(?=[^>]*?jpg)|<IMG(?=[^>]*?jpg)"
                    , "\\.gif[^>]*?>|\\.jpg[^>]*?>", true,true,false);
                if (gotmpstr.ret == 1)
                {
                    // Each found tag is parsed from its own start with <img as prefix and the
                    // default src attribute.
                    ret_byteoperate gotimg = bytes_catchimgorcimg(Encoding.GetEncoding(936).GetBytes(gotmpstr.result),
                        0, Encoding.GetEncoding(936).GetBytes("<img"), null, Encoding.GetEncoding(936).GetBytes(parenturl));
                    if (gotimg.ret == 1)
                    {
                        String findurl = Encoding.GetEncoding(936).GetString(gotimg.result);
                        if (this.findurl(findurl) == false)//删除重复链接
                        {
                            orcimg temp = new orcimg();
                            temp.imgurl = findurl;
                            this.imglist.Add(temp);
                        }
                    }
                    seek = gotmpstr.con_offset;
                }
                else if (gotmpstr.ret == -1)
                {
                    seek = gotmpstr.con_offset;
                }
                else
                    break;//捕捉结束退出                    
            }

            //捕获图片完成指定高宽            
            for (Int32 posnum = imglist.Count - 1; posnum >= 0; posnum--)
            {
                orcimg orciname = imglist[posnum];
                download.initurl(orciname.imgurl);
                Boolean ret_d = false;
                //执行两次                
                for (Int32 i = 0; i < 2; i++)
                {
                    download.parenturl = url;
                    ret_d = download.autodownload();
                    if (ret_d == true)
                        break;
                    else
                        download.parenturl = null;
                }
                if (ret_d == true)
                {
                    Boolean sizeok = true;
                    // Decoding the bytes into a Bitmap checks that they form an image; images
                    // under 120 pixels high or under 4096 bytes, and bytes that fail to decode,
                    // are not kept.
                    try
                    {
                        Stream se = new MemoryStream(download.htmlcontent);
                        Bitmap temp = new Bitmap(se);
                        if (temp.Height < 120)
                        {
                            sizeok = false;//图片过小
                        }
                        if (download.htmlcontent.Length < 4096)
                        {
                            sizeok = false;
                        }
                        temp.Dispose();
                    }
                    catch { sizeok = false; }
                    if (sizeok == true)//图片大小过滤
                    {
                        // autosave returns null when the file cannot be written, which leaves
                        // downloadsuc false and drops the entry below. Kept images are loaded with
                        // delline 0 and counted in the result.
                        orciname.imgsavefilename = autosave(download.htmlcontent, picsavepath);
                        orciname.downloadsuc = orciname.imgsavefilename != null;//存不下的图片不要
                        if (orciname.downloadsuc)
                        {
                            orciname.book_img.loadimg(orciname.imgsavefilename, threshold_color, ignore0,
                                 maxcharweight, maxcharheight, 0);
                            ret++;
                        }
                    }
                }
                else
                {
                    // Only a failed download sets warning; an image rejected by the size check
                    // does not.
                    warning = true;
                }
                // Any entry still not marked downloaded is removed here, whether the download, the
                // size check or the save failed.
                if (!orciname.downloadsuc)
                    imglist.RemoveAt(posnum);
            }
            return ret;
        }
        /// <summary>
        /// Names the file after the current time to the millisecond, always with a .gif extension
        /// whatever the bytes are: path, a backslash, then 4+2+2+2+2+2+3 = 17 digits. If that name
        /// exists it waits one second and tries a new time; any exception, such as a missing
        /// folder, gives null. A null savecon still creates an empty file. Returns the full name
        /// written.
        /// </summary>
        public static String autosave(Byte[] savecon, String path)
        {
            FileStream myfile = null;
            while (true)
            {
                try
                {
                    System.DateTime cho = System.DateTime.Now;
                    StringBuilder c1 = new StringBuilder(100);
                    c1.AppendFormat("{0}\\{1:0000}{2:00}{3:00}{4:00}{5:00}{6:00}{7:000}.{8}",
                        path, cho.Year, cho.Month, cho.Day, cho.Hour, cho.Minute, cho.Second,
                        cho.Millisecond, "gif");
                    if (File.Exists(c1.ToString()) == false)
                    {
                        myfile = new FileStream(c1.ToString(), FileMode.Create,
                            FileAccess.ReadWrite, FileShare.Read);
                        BinaryWriter sw = new BinaryWriter(myfile);
                        if (savecon != null)
                        {
                            sw.Write(savecon);
                            sw.Flush();
                        }
                        if (sw != null)
                        {
                            sw.Close();
                            sw = null;
                        }
                        if (myfile != null)
                        {
                            myfile.Dispose();
                            myfile = null;
                        }
                        return c1.ToString();
                    }
                    else
                        Thread.Sleep(1000);
                }
                catch
                {
                    //目录不存在或者写不进去：关掉文件，不再重试
                    if (myfile != null)
                        myfile.Dispose();
                    return null;
                }
            }
        }

        //删除临时
        public void deltempimg()
        {
            // Deletes the saved files of downloaded entries and ignores failures; the entries and
            // their downloadsuc flags stay, so a later locadgain would pass deleted file names to
            // loadimg.
            foreach (orcimg t in imglist)
            {
                if (t.downloadsuc)
                {
                    try
                    {
                        File.Delete(t.imgsavefilename);
                    }
                    catch { }
                }
            }
        }

        //保存到文件
        public Boolean savetofile(String filename)
        {
            try
            {
                // The GZipStream is opened with leaveOpen true, so closing it flushes the
                // compressed data while the MemoryStream stays readable. The output is four 0xff
                // bytes followed by the gzip data, and any exception gives false.
                Byte[] a = this.madetobyte();
                MemoryStream myoutstring = new MemoryStream();
                System.IO.Compression.GZipStream myzip = new System.IO.Compression.GZipStream(myoutstring,
                    System.IO.Compression.CompressionMode.Compress, true);
                myzip.Write(a, 0, a.Length);
                myzip.Close();
                myoutstring.Position = 0;
                Int32 len = (Int32)myoutstring.Length;
                Byte[] outcon = new Byte[len + 4];
                outcon[0] = 0xff;
                outcon[1] = 0xff;
                outcon[2] = 0xff;
                outcon[3] = 0xff;
                myoutstring.Read(outcon, 4, len);
                myoutstring.Close();
                return belnelix_classsave_function.savetofile(filename, outcon);
            }
            catch
            {
                return false;
            }            
        }
        public Boolean loadfromfile(String filename)
        {

            // First tries the bytes as an uncompressed record; only when init returns false are
            // they taken as a four-byte header followed by gzip data.
            Byte[] a = belnelix_classsave_function.loadtofile(filename);
            if (a == null)
                return false;
            if (init(a) == true)
                return true;

            MemoryStream myoutstring = new MemoryStream();
            myoutstring.Write(a, 4,a.Length-4);
            myoutstring.Position = 0;
            System.IO.Compression.GZipStream myzip = new System.IO.Compression.GZipStream(myoutstring,
                System.IO.Compression.CompressionMode.Decompress);
            MemoryStream inMS = new MemoryStream();
            Int32 start = 0;
            Int32 len = 100;
            Byte[] outcon = new Byte[len];
            // Reads the decompressed data in 100-byte pieces into inMS until Read returns 0, then
            // copies it out and parses it with init.
            while (true)
            {
                Int32 gotr = myzip.Read(outcon, start, len);
                if (gotr == 0)
                    break;
                inMS.Write(outcon, 0, gotr);
            }
            myoutstring.Close();
            myzip.Close();
            Int32 retlen = (Int32)inMS.Length;
            Byte[] readout = new Byte[retlen];
            inMS.Position = 0;
            inMS.Read(readout, 0,retlen);
            inMS.Close(); 
            return init(readout);
        }

        /// <summary>
        /// 加载文件夹下的ocr文件
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="threshold_color"></param>
        /// <param name="ignore0"></param>
        /// <param name="maxcharweight"></param>
        /// <param name="maxcharheight"></param>
        /// <returns></returns>
        public Int32 loadfilesfrompath(String filepath, Int32 threshold_color,
            Boolean ignore0, Int32 maxcharweight, Int32 maxcharheight)
        {
            // Replaces the list with every .gif in the folder, sorted by name, so files named by
            // autosave come back in the order they were saved. No size check is made; each file is
            // marked downloaded with its path as both link and saved name, and the count is
            // returned.
            Int32 ret = 0;
            imglist.Clear();
            //获取文件夹下的所有gif图片
            String[] gifpath = Directory.GetFiles(filepath, "*.gif");
            Array.Sort(gifpath);
            foreach (String gifname in gifpath)
            {
                orcimg myimg = new orcimg();
                myimg.imgurl = gifname;
                myimg.downloadsuc = true;
                myimg.imgsavefilename = gifname;
                myimg.book_img.loadimg(gifname, threshold_color,
                     ignore0, maxcharweight, maxcharheight, 0);
                imglist.Add(myimg);
                ret++;
            }
            return ret;
        }
        /// <summary>
        /// 单独加载一个gif进来
        /// </summary>
        /// <param name="filepathname"></param>
        /// <param name="threshold_color"></param>
        /// <param name="threshold_color_def"></param>
        /// <param name="ignore0"></param>
        /// <param name="maxcharweight"></param>
        /// <param name="maxcharheight"></param>
        public void addsinglepic(String filepathname, Int32 threshold_color,
            Int32 threshold_color_def, Boolean ignore0, Int32 maxcharweight,
            Int32 maxcharheight)
        {
            // Appends one file without the repeat check in findurl, so adding the same path twice
            // gives two entries.
            orcimg myimg = new orcimg();
            myimg.imgurl =filepathname;
            myimg.downloadsuc = true;
            myimg.imgsavefilename = filepathname;
            myimg.book_img.loadimg(filepathname, threshold_color,
                 ignore0, maxcharweight, maxcharheight, 0);
            imglist.Add(myimg);            
        }

        /// <summary>
        /// 重新载入图片
        /// </summary>
        /// <param name="threshold_color"></param>
        /// <param name="ignore0"></param>
        /// <param name="maxcharweight"></param>
        /// <param name="maxcharheight"></param>
        public void locadgain(Int32 threshold_color,
            Boolean ignore0, Int32 maxcharweight, Int32 maxcharheight,Int32 delline)
        {
            // Reloads every downloaded entry from its saved file with new settings; unlike the
            // other loaders it passes delline through instead of 0.
            for (Int32 i = 0; i < imglist.Count; i++)
            {
                orcimg myimg = imglist[i];
                if (myimg.downloadsuc)
                {                    
                    myimg.book_img.loadimg(myimg.imgsavefilename, threshold_color,
                        ignore0, maxcharweight, maxcharheight,delline);
                }
            }
        }
    }
}
