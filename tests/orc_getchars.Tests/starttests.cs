using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using dalridor;
using orc_getchars;
using Xunit;

namespace orc_getchars.Tests
{
    //启动：图片、文件夹、网页，来源不存在
    public class starttests
    {
        [Fact]
        public void picture_gives_its_text()
        {
            string file = testpage.savegif(testpage.page1);
            imglists imgs = testpage.ocr(file);
            Assert.Equal(testpage.text(testpage.page1), Program.outtext(imgs, Program.loadsetting()));

            //段首的网站广告连同前面的字去掉
            string[] advert = (string[])testpage.page1.Clone();
            advert[0] = "　　百度搜笔趣阁，河水静静地流向远方。";
            imgs = testpage.ocr(testpage.savegif(advert));
            Assert.Equal(testpage.text(advert).Replace("百度搜笔趣阁，", ""), Program.outtext(imgs, Program.loadsetting()));
        }

        //要求忽略纯黑时，纯黑的方块（比灰色的字多）不当字，灰色的字照样识别
        [Fact]
        public void pure_black_is_ignored_when_asked()
        {
            Bitmap bmp = testpage.draw(testpage.page1.Select(line => line + "■■■■■■■■").ToArray());
            //每行前19个字（左边5点，字距17点）改成灰色
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < 5 + 19 * 17; x++)
                    if (bmp.GetPixel(x, y).R == 0)
                        bmp.SetPixel(x, y, Color.FromArgb(80, 80, 80));
            string file = Path.Combine(testpage.tempdir(), "gray.png");
            bmp.Save(file, ImageFormat.Png);
            Assert.Equal(testpage.text(testpage.page1), recognize(file, true));
            Assert.Contains("■■■■■■■■村口", recognize(file, false));
        }

        static string recognize(string file, bool ignore0)
        {
            char_lattice_list word = Program.loadword().bestlist;
            imgcharlist page = new imgcharlist();
            page.loadimg(file, word.yuzhi, ignore0, word.maxwidth, word.maxheight, 0);
            int linepoistion = 0;
            page.findchar(word, ref linepoistion, new List<char_lattice>());
            return page.outchars_publish(new programsetting());
        }

        [Fact]
        public void folder_gives_each_picture()
        {
            imglists imgs = testpage.ocr(testpage.folder());
            Assert.Equal(testpage.text(testpage.page1) + testpage.text(testpage.page2), Program.outtext(imgs, Program.loadsetting()));
        }

        [Fact]
        public void web_page_pictures_are_read_then_deleted()
        {
            //网页上小于4096字节的图片当广告丢掉，所以画三遍
            string[] lines = testpage.page1.Concat(testpage.page1).Concat(testpage.page1).ToArray();
            byte[] gif = File.ReadAllBytes(testpage.savegif(lines));
            using (testserver server = new testserver(context =>
            {
                if (context.Request.Url.AbsolutePath == "/book/1.html")
                    testserver.send(context, testserver.gb("<html><body><p>第一章</p><img src=\"pic/1.gif\"></body></html>"));
                else if (context.Request.Url.AbsolutePath == "/book/pic/1.gif")
                    testserver.send(context, gif, "image/gif");
                else
                    return false;
                return true;
            }))
            {
                imglists imgs = testpage.ocr(server.root + "book/1.html");
                Assert.Single(imgs.imglist);
                string saved = imgs.imglist[0].imgsavefilename;
                Assert.True(File.Exists(saved));
                Assert.Equal(testpage.text(lines), Program.outtext(imgs, Program.loadsetting()));
                imgs.deltempimg();
                Assert.False(File.Exists(saved));

                //存图片的目录不存在：不一直重试，不留下这张图片
                belnelix_http http = new belnelix_http();
                Assert.True(http.initurl(server.root + "book/1.html") && http.autodownload());
                imglists nowhere = new imglists();
                Task<int> got = Task.Run(() => nowhere.getimgurl(server.root + "book/1.html", Encoding.GetEncoding(936).GetString(http.htmlcontent),
                    http, 170, false, 17, 17, "/nonexistent/dir"));
                Assert.True(got.Wait(20000));
                Assert.Equal(0, got.Result);
                Assert.Empty(nowhere.imglist);
            }
        }

        [Fact]
        public void missing_source_is_refused()
        {
            Assert.Equal(1, Program.Main(new string[] { "/nonexistent/page.gif" }));
        }
    }
}
