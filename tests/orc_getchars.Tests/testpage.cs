using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using orc_getchars;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace orc_getchars.Tests
{
    //测试用的页面：运行时用宋体12号画出来，行写满图片的宽度，缩进的行是段落开头
    public static class testpage
    {
        public static readonly string[] page1 =
        {
            "　　春风吹过山岗，河水静静地流向远方。",
            "村口的老树下坐着几位老人，他们在谈天。",
            "　　孩子们跑来跑去，笑声传得很远很远。",
            "太阳落山了，炊烟从屋顶上慢慢地升起来。"
        };
        public static readonly string[] page2 =
        {
            "　　清晨的雾气还没有散去，田野一片安静。",
            "远处传来几声鸡鸣，农人已经下地干活了。"
        };

        //识别出来的文字：缩进的行前面换行
        public static string text(string[] lines)
        {
            StringBuilder ret = new StringBuilder();
            foreach (string line in lines)
            {
                if (line.StartsWith("　　"))
                    ret.Append("\r\n");
                ret.Append(line.TrimStart('　'));
            }
            return ret.ToString();
        }

        public static Bitmap draw(string[] lines, float size = 12)
        {
            Font font = new Font("宋体", size);
            //一个字一个字地画，字间留一个点
            float pitchx = size * 96 / 72 + 1;
            int pitch = (int)(size * 2);
            int width = 0;
            foreach (string line in lines)
                width = Math.Max(width, (int)(line.Length * pitchx));
            Bitmap bmp = new Bitmap(width + 10, Math.Max(120, pitch * lines.Length + 10));
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                for (int i = 0; i < lines.Length; i++)
                {
                    for (int k = 0; k < lines[i].Length; k++)
                        g.DrawString(lines[i][k].ToString(), font, Brushes.Black, 5 + k * pitchx, 5 + i * pitch);
                }
            }
            //文字纯黑：按字库的阈值170二值化，gif的调色板不会改变笔画
            for (int y = 0; y < bmp.Height; y++)
            {
                for (int x = 0; x < bmp.Width; x++)
                {
                    Color c = bmp.GetPixel(x, y);
                    bmp.SetPixel(x, y, 0.299 * c.R + 0.587 * c.G + 0.114 * c.B > 170 ? Color.White : Color.Black);
                }
            }
            return bmp;
        }

        public static string savegif(string[] lines, string filename = null, float size = 12)
        {
            if (filename == null)
                filename = Path.Combine(tempdir(), "page.gif");
            using (Bitmap bmp = draw(lines, size))
                bmp.Save(filename, ImageFormat.Gif);
            return filename;
        }

        //一个文件夹，里面1.gif是page1，2.gif是page2
        public static string folder()
        {
            string dir = tempdir();
            savegif(page1, Path.Combine(dir, "1.gif"));
            savegif(page2, Path.Combine(dir, "2.gif"));
            return dir;
        }

        public static string tempdir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "orc_getchars_test_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        //程序旁边的文件，和programsetting一样用"\\"接在启动目录后面
        public static string besideexe(string name)
        {
            return Application.StartupPath + "\\" + name;
        }

        //像启动时那样读图、识别
        public static imglists ocr(string source)
        {
            char_lattice_lists words = Program.loadword();
            imglists imgs = Program.loadsource(source, words);
            Program.ocr(imgs, words);
            return imgs;
        }

        public static imgcharlist ocrpage(string[] lines)
        {
            return ocr(savegif(lines)).imglist[0].book_img;
        }
    }

    //127.0.0.1上的网页服务，按路径回答
    public class testserver : IDisposable
    {
        HttpListener listener = new HttpListener();
        Func<HttpListenerContext, bool> answer;
        public string root;

        public testserver(Func<HttpListenerContext, bool> answer)
        {
            this.answer = answer;
            for (int port = 38100; ; port++)
            {
                try
                {
                    listener = new HttpListener();
                    listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
                    listener.Start();
                    root = string.Format("http://127.0.0.1:{0}/", port);
                    break;
                }
                catch (HttpListenerException)
                {
                    if (port > 38200)
                        throw;
                }
            }
            new Thread(run) { IsBackground = true }.Start();
        }

        void run()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch
                {
                    return;
                }
                if (!answer(context))
                    context.Response.StatusCode = 404;
                context.Response.Close();
            }
        }

        public static void send(HttpListenerContext context, byte[] body, string type = "text/html; charset=gb2312")
        {
            context.Response.ContentType = type;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        public static byte[] gb(string s)
        {
            return Encoding.GetEncoding(936).GetBytes(s);
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
