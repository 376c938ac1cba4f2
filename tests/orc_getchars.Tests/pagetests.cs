using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using orc_getchars;
using Xunit;

namespace orc_getchars.Tests
{
    //主窗口对页面的调用：显示、取字、统计、剪切、删除，保存和读入识别结果
    public class pagetests
    {
        static string text(imgcharlist page)
        {
            return page.outchars_publish(new programsetting());
        }

        //剪切之后像主窗口那样再识别一次
        static string ocragain(imgcharlist page)
        {
            int linepoistion = 0;
            page.findchar(page.defaultword, ref linepoistion, new List<char_lattice>());
            return text(page);
        }

        static bool dark(Color c)
        {
            return c.R < 100 && c.G < 100 && c.B < 100;
        }

        [Fact]
        public void show_img_draws_page_with_recognized_text_under_rows()
        {
            imgcharlist page = testpage.ocrpage(testpage.page1);
            List<rowcharslist> rows = page.charslistfromimg.chars;
            Bitmap shown = new Bitmap(400, page.show_img_length() + 4 * 24);
            page.show_img(Graphics.FromImage(shown), 12, 0.9, -1, -1, -1);
            Assert.Equal(page.show_img_length() + rows.Count * 24, page.show_length);
            for (int r = 0; r < rows.Count; r++)
            {
                singlecharposition last = rows[r].rowchars[rows[r].rowchars.Count - 1];
                int written = 0;
                for (int y = last.end_height + r * 24 + 2; y < last.end_height + r * 24 + 25; y++)
                {
                    for (int x = 0; x < 400; x++)
                    {
                        if (dark(shown.GetPixel(x, y)))
                        {
                            Assert.True(x <= last.end_char_w + 20);
                            written++;
                        }
                    }
                }
                Assert.True(written > 300);
            }

            Bitmap chart = new Bitmap(200, 256 * 20);
            page.show_img1(Graphics.FromImage(chart), 12);
            Assert.True(dark(chart.GetPixel(100, 10)));
            Assert.Equal(Color.White.ToArgb(), chart.GetPixel(100, 255 * 20 + 10).ToArgb());
            Assert.Equal(Color.White.ToArgb(), chart.GetPixel(19, 10).ToArgb());
        }

        [Fact]
        public void point_finds_character_on_shown_page()
        {
            imgcharlist page = testpage.ocrpage(testpage.page1);
            singlecharposition cell = page.charslistfromimg.chars[1].rowchars[2];
            int x = (cell.ben_char_w + cell.end_char_w) / 2;
            int y = (cell.beg_height + cell.end_height) / 2;
            int row = -1, col = -1;
            double similar = 0;
            Assert.True(page.getcharcoordinate(x, y + 24, ref row, ref col, ref similar));
            Assert.Equal(1, row);
            Assert.Equal(2, col);
            Assert.Equal(cell.similar_scale, similar);
            Assert.Same(cell, page.char_single.parentsingle);
            Assert.Equal("的", cell.findchar);
            Assert.Equal(page.defaultword.findchar('的').lattice, page.char_single.lattice);
            Assert.False(page.getcharcoordinate(x, y, ref row, ref col, ref similar));
            Assert.False(page.getcharcoordinate(1, 1, ref row, ref col, ref similar));

            //不加显示时每行下面的24行，按图片上的坐标
            Assert.True(page.getcharcoordinate(x, y));
            Assert.Same(cell, page.char_single.parentsingle);
            Assert.False(page.getcharcoordinate(1, 1));
        }

        [Fact]
        public void ocr_info_counts_rows_and_characters()
        {
            imgcharlist page = testpage.ocrpage(testpage.page1);
            int chars = testpage.text(testpage.page1).Replace("\r\n", "").Length;
            Assert.StartsWith(string.Format("全文:4行,有效4行。总共{0}个字,识别{0}个,有效{0}.识别率", chars), page.getocrinfo_str());
            double average = page.getocrinfo();
            Assert.True(average > 0.9 && average <= 1);
            page.delsingleword(0, 0);
            Assert.StartsWith(string.Format("全文:4行,有效4行。总共{0}个字", chars - 1), page.getocrinfo_str());
            Assert.Equal(average, page.getocrinfo());
            //列的起点在图片外面时从第0列数
            Assert.Equal(page.getcharpointnum(0, 30, 0, 100), page.getcharpointnum(0, 30, -1, 100));
        }

        [Fact]
        public void crops_keep_text_on_kept_side()
        {
            //字距17点，左边留5点：第k个字从5+17k开始
            imgcharlist page = testpage.ocrpage(testpage.page1);
            page.delleft(5 + 17 * 2 - 1);
            Assert.Equal("春风吹过山岗，河水静静地流向远方。的老树下坐着几位老人，他们在谈天。孩子们跑来跑去，笑声传得很远很远。落山了，炊烟从屋顶上慢慢地升起来。", ocragain(page));

            page = testpage.ocrpage(testpage.page1);
            page.delright(5 + 17 * 10 - 1);
            Assert.Equal("\r\n春风吹过山岗，河村口的老树下坐着几位\r\n孩子们跑来跑去，太阳落山了，炊烟从屋", ocragain(page));

            //显示的坐标：上面每一行多24行
            //剪在最后一行上面，留下的字还在原来的列
            page = testpage.ocrpage(testpage.page1);
            List<rowcharslist> rows = page.charslistfromimg.chars;
            page.show_img(Graphics.FromImage(new Bitmap(400, 300)), 12, 0.9, -1, -1, -1);
            int ben_char_w = rows[3].rowchars[0].ben_char_w;
            page.delup((rows[2].rowchars[0].end_height + rows[3].rowchars[0].beg_height) / 2 + 3 * 24);
            Assert.Equal(testpage.page1[3], ocragain(page));
            Assert.Equal(ben_char_w, page.charslistfromimg.chars[0].rowchars[0].ben_char_w);

            page = testpage.ocrpage(testpage.page1);
            rows = page.charslistfromimg.chars;
            int between = (rows[1].rowchars[0].end_height + rows[2].rowchars[0].beg_height) / 2 + 2 * 24;
            page.show_img(Graphics.FromImage(new Bitmap(400, 300)), 12, 0.9, -1, -1, -1);
            page.deldown(between);
            Assert.Equal(testpage.text(new[] { testpage.page1[0], testpage.page1[1] }), ocragain(page));
        }

        [Fact]
        public void deleted_row_and_character_are_not_output()
        {
            imgcharlist page = testpage.ocrpage(testpage.page1);
            page.delrow(1);
            page.delsingleword(0, 0);
            Assert.Equal(testpage.text(new[] { testpage.page1[0], testpage.page1[2], testpage.page1[3] }).Remove(2, 1), text(page));
            page.delrow(5);
            page.delsingleword(0, 40);
            Assert.Equal(3, page.charslistfromimg.chars.Count);
        }

        [Fact]
        public void session_is_saved_and_loaded()
        {
            string dir = testpage.folder();
            imglists imgs = testpage.ocr(dir);
            string filename = Path.Combine(dir, "session.hkw");
            Assert.True(imgs.savetofile(filename));

            imglists loaded = new imglists();
            Assert.True(loaded.loadfromfile(filename));
            Assert.Equal(2, loaded.imglist.Count);
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(imgs.imglist[i].imgsavefilename, loaded.imglist[i].imgsavefilename);
                Assert.Equal(text(imgs.imglist[i].book_img), text(loaded.imglist[i].book_img));
            }

            //重新读图片：重新切分，再识别还是同样的文字
            char_lattice_list word = imgs.imglist[0].book_img.defaultword;
            loaded.locadgain(word.yuzhi, false, word.maxwidth, word.maxheight, 0);
            Assert.Equal(imgs.imglist[1].book_img.show_img_length(), loaded.imglist[1].book_img.show_img_length());
            loaded.imglist[1].book_img.defaultword = word;
            Assert.Equal(testpage.text(testpage.page2), ocragain(loaded.imglist[1].book_img));

            imgcharlist page = imgs.imglist[0].book_img;
            Assert.True(page.savetofile(Path.Combine(dir, "page.hkw")));
            imgcharlist one = new imgcharlist();
            Assert.True(one.loadfromfile(Path.Combine(dir, "page.hkw")));
            Assert.Equal(testpage.text(testpage.page1), text(one));
            Assert.Equal(page.showimgcontaincharnum(), one.showimgcontaincharnum());
            //读入的页面可以显示和剪切
            one.defaultword = word;
            one.show_img(Graphics.FromImage(new Bitmap(400, 300)), 12, 0.9, -1, -1, -1);
            one.delleft(5 + 17 * 2 - 1);
            Assert.StartsWith("春风吹过山岗，河水静静地流向远方。的老树下", ocragain(one));
            Assert.False(one.loadfromfile(Path.Combine(dir, "none.hkw")));
            Assert.True(dalridor.belnelix_classsave_function.savetofile(Path.Combine(dir, "empty.hkw"), new byte[0]));
            Assert.False(one.loadfromfile(Path.Combine(dir, "empty.hkw")));
            //写了一半的文件：读不出来，不抛异常
            File.WriteAllBytes(filename, new byte[2]);
            Assert.False(loaded.loadfromfile(filename));
        }
    }
}
