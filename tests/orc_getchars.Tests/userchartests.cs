using System;
using System.IO;
using System.Linq;
using orc_getchars;
using Xunit;

namespace orc_getchars.Tests
{
    //用户改正过的字：存、读，识别时用上
    public class userchartests
    {
        static readonly string[] page =
        {
            "　　孩子们舞着龍灯，笑声传得很远很远。",
            "太阳落山了，炊烟从屋顶上慢慢地升起来。"
        };

        [Fact]
        public void start_reads_corrected_character()
        {
            string filename = testpage.besideexe("userchar.hkw");
            File.Delete(filename);
            try
            {
                imglists imgs = testpage.ocr(testpage.savegif(page));
                Assert.DoesNotContain("龍", Program.outtext(imgs, new programsetting()));

                //龍不在字库里，用户在页面上选中它改正
                imgcharlist book = imgs.imglist[0].book_img;
                singlecharposition dragon = book.charslistfromimg.chars[0].rowchars[5];
                personchangechar userchar = new personchangechar();
                char_lattice corrected = book.getsingle(dragon.beg_height, dragon.end_height, dragon.ben_char_w, dragon.end_char_w);
                corrected.changechar('龍');
                userchar.list.Add(corrected);
                Assert.True(userchar.savetofile_Compress(filename));

                personchangechar loaded = new personchangechar();
                Assert.True(loaded.loadfromfile_Compress(filename));
                Assert.Equal('龍', loaded.list.Single().showchar());
                Assert.Equal(corrected.lattice, loaded.list[0].lattice);

                imgs = testpage.ocr(testpage.savegif(page));
                Assert.Equal(testpage.text(page), Program.outtext(imgs, new programsetting()));
            }
            finally
            {
                File.Delete(filename);
            }
        }
    }
}
