using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using dalridor;

namespace orc_getchars
{
    //启动：orc_getchars.exe 图片文件|文件夹|http://网址，识别出的文字写到标准输出
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("用法：orc_getchars.exe 图片文件|文件夹|http://网址");
                return 1;
            }
            programsetting setting = loadsetting();
            char_lattice_lists words = loadword();
            imglists imgs = loadsource(args[0], words);
            if (imgs == null)
            {
                Console.WriteLine("{0} 不存在", args[0]);
                return 1;
            }
            ocr(imgs, words);
            Console.WriteLine(outtext(imgs, setting));
            //只删下载的图片，本地的图片留着
            if (args[0].StartsWith("http://"))
                imgs.deltempimg();
            setting.saveinifile();
            return 0;
        }

        public static programsetting loadsetting()
        {
            programsetting setting = new programsetting();
            setting.loadinifile(Application.StartupPath);
            return setting;
        }

        //字库，没有的话用宋体12号做一个存起来，再读回来（读的时候才算出字的最大宽高）
        public static char_lattice_lists loadword()
        {
            string filename = Application.StartupPath + "\\word.hkw";
            char_lattice_lists words = new char_lattice_lists();
            if (!words.loadfromfile_Compress(filename))
            {
                words.initaddword("宋体", 12, 170);
                words.setbestlist(0);
                words.savetofile_Compress(filename);
                words.loadfromfile_Compress(filename);
            }
            return words;
        }

        //读入图片文件、文件夹里的gif或者网页上的图片，没有这个来源返回null
        public static imglists loadsource(string source, char_lattice_lists words)
        {
            char_lattice_list word = words.bestlist;
            imglists imgs = new imglists();
            if (File.Exists(source))
            {
                imgs.addsinglepic(source, word.yuzhi, word.yuzhi, false, word.maxwidth, word.maxheight);
            }
            else if (Directory.Exists(source))
            {
                imgs.loadfilesfrompath(source, word.yuzhi, false, word.maxwidth, word.maxheight);
            }
            else if (source.StartsWith("http://"))
            {
                belnelix_http http = new belnelix_http();
                if (!http.initurl(source) || !http.autodownload())
                    return null;
                imgs.getimgurl(source, Encoding.GetEncoding(936).GetString(http.htmlcontent), http,
                    word.yuzhi, false, word.maxwidth, word.maxheight, Path.GetTempPath());
            }
            else
            {
                return null;
            }
            if (imgs.imglist.Count > 0)
                words.setbestlist(imgs.imglist[0].book_img.gettestchar());
            return imgs;
        }

        //在进度窗口里识别每一张图片
        public static void ocr(imglists imgs, char_lattice_lists words)
        {
            wordocrform form = new wordocrform();
            form.userchar.loadfromfile_Compress(Application.StartupPath + "\\userchar.hkw");
            foreach (orcimg img in imgs.imglist)
            {
                img.book_img.defaultword = words.bestlist;
                form.imglist.Add(img.book_img);
            }
            Application.Run(form);
        }

        //按顺序输出每张图片的文字，再按设置过滤敏感词、使用宏
        public static string outtext(imglists imgs, programsetting setting)
        {
            StringBuilder text = new StringBuilder();
            foreach (orcimg img in imgs.imglist)
            {
                text.Append(img.book_img.outchars_publish(setting));
            }
            string ret = text.ToString();
            if (setting.bbsfilter || setting.usemacro)
            {
                filterclass filter = new filterclass();
                filter.loadfromfile_Compress(Application.StartupPath + "\\filter.hkw");
                if (setting.bbsfilter)
                    ret = filter.dealwithstr(ret, setting.filterlevel, setting.filterstr, false);
                if (setting.usemacro)
                    ret = filter.usemacrolist(ret, false);
            }
            return ret;
        }
    }
}
