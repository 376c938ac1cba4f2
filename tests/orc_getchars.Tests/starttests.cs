using System;
using System.IO;
using System.Linq;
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
            }
        }

        [Fact]
        public void missing_source_is_refused()
        {
            Assert.Equal(1, Program.Main(new string[] { "/nonexistent/page.gif" }));
        }
    }
}
