using System;
using System.IO;
using System.Text;
using orc_getchars;
using Xunit;

namespace orc_getchars.Tests
{
    //敏感词过滤和宏
    public class filtertests
    {
        [Fact]
        public void words_are_filtered_up_to_level()
        {
            filterclass filter = new filterclass();
            Assert.True(filter.addsingleword("坏人", 1));
            Assert.True(filter.addsingleword("坏蛋", 1));
            Assert.True(filter.addsingleword("打架", 3));
            Assert.True(filter.addsingleword("毒", 1));
            Assert.False(filter.addsingleword("坏人", 2));
            Assert.False(filter.addsingleword("", 1));
            Assert.Equal(4, filter.gettotalnum());

            Assert.Equal("坏*人和坏*蛋打架有*。", filter.dealwithstr("坏人和坏蛋打架有毒。", 2, "*", false));
            Assert.Equal("坏*人打*架", filter.dealwithstr("坏人打架", 3, "*", false));
            Assert.Equal("<font color=\"green\">坏*人</font><font color=\"red\">(坏人)</font>打架",
                filter.dealwithstr("坏人打架", 1, "*", true));

            Assert.Equal(3, filter.find("打架").level);
            Assert.Null(filter.find("好人"));
            filter.del("坏人");
            Assert.Null(filter.find("坏人"));
            Assert.NotNull(filter.find("坏蛋"));
            Assert.Equal(3, filter.gettotalnum());
        }

        [Fact]
        public void macros_replace_and_add_text()
        {
            filterclass filter = new filterclass();
            filter.macrolist.Add(new singlemacro { style = 0, findstr = "春风", replace = "秋风" });
            filter.macrolist.Add(new singlemacro { style = 1, findstr = "", replace = "题目" });
            filter.macrolist.Add(new singlemacro { style = 2, findstr = "秋风", containnum = 2, replace = "不加" });
            filter.macrolist.Add(new singlemacro { style = 2, findstr = "秋风", containnum = 1, replace = "结尾" });
            Assert.Equal("题目　　\r\n秋风吹过。　　\r\n结尾", filter.usemacrolist("春风吹过。", false));
            Assert.Equal("<font color=\"green\">题目　　\r\n</font><font color=\"green\">秋风</font><font color=\"red\">(春风)</font>吹过。"
                + "<font color=\"green\">　　\r\n结尾</font>", filter.usemacrolist("春风吹过。", true));

            filterclass random = new filterclass();
            random.macrolist.Add(new singlemacro { style = 3, findstr = "", replace = "【插入】" });
            string text = "一二三四五六七八九十";
            string inserted = random.usemacrolist(text, false);
            Assert.Contains("【插入】", inserted);
            Assert.Equal(text, inserted.Replace("【插入】", ""));
        }

        [Fact]
        public void file_macro_reads_gb2312_and_utf8()
        {
            string dir = testpage.tempdir();
            File.WriteAllBytes(Path.Combine(dir, "gb.txt"), Encoding.GetEncoding(936).GetBytes("第一行\r\n第二行"));
            File.WriteAllBytes(Path.Combine(dir, "utf8.txt"), Encoding.UTF8.GetBytes("结尾的话"));
            filterclass filter = new filterclass();
            filter.macrolist.Add(new singlemacro { style = 1, replace = "%file%" + Path.Combine(dir, "gb.txt") });
            filter.macrolist.Add(new singlemacro { style = 2, replace = "%file%" + Path.Combine(dir, "utf8.txt") });
            Assert.Equal("第一行　　\r\n第二行　　\r\n正文　　\r\n结尾的话", filter.usemacrolist("正文", false));
        }

        [Fact]
        public void filter_file_keeps_words_and_macros()
        {
            filterclass filter = new filterclass();
            filter.addsingleword("坏人", 2);
            filter.addsingleword("打架", 1);
            filter.macrolist.Add(new singlemacro { style = 2, findstr = "坏", containnum = 1, replace = "完" });
            filter.macrolist.Add(new singlemacro { style = 1, findstr = "", replace = "题目" });
            string filename = Path.Combine(testpage.tempdir(), "filter.hkw");
            Assert.True(filter.savetofile_Compress(filename));

            filterclass loaded = new filterclass();
            Assert.True(loaded.loadfromfile_Compress(filename));
            Assert.Equal(2, loaded.find("坏人").level);
            Assert.Equal(2, loaded.gettotalnum());
            Assert.Equal(2, loaded.macrolist.Count);
            Assert.Equal(filter.usemacrolist(filter.dealwithstr("坏人打架", 2, "*", false), false),
                loaded.usemacrolist(loaded.dealwithstr("坏人打架", 2, "*", false), false));
            Assert.False(loaded.loadfromfile_Compress(filename + ".none"));

            //负的级别存了读回来还是原样
            filter.addsingleword("吵架", -1);
            Assert.True(filter.savetofile_Compress(filename));
            Assert.True(loaded.loadfromfile_Compress(filename));
            Assert.Equal(-1, loaded.find("吵架").level);
        }

        //启动时按setting.ini过滤、用宏
        [Fact]
        public void start_filters_and_applies_macros()
        {
            string settingfile = testpage.besideexe("setting.ini");
            string filterfile = testpage.besideexe("filter.hkw");
            try
            {
                File.WriteAllText(settingfile, "[bbsfilter]\r\nbaidufilter=1\r\nfilterlevel=1\r\nfilterstr=*\r\n[macro]\r\nusemacro=1\r\n");
                filterclass filter = new filterclass();
                filter.addsingleword("老人", 1);
                filter.addsingleword("笑声", 2);
                filter.macrolist.Add(new singlemacro { style = 0, findstr = "孩子们", replace = "小朋友们" });
                filter.macrolist.Add(new singlemacro { style = 2, replace = "（完）" });
                filter.savetofile_Compress(filterfile);

                imglists imgs = testpage.ocr(testpage.savegif(testpage.page1));
                string expected = testpage.text(testpage.page1).Replace("老人", "老*人").Replace("孩子们", "小朋友们") + "　　\r\n（完）";
                Assert.Equal(expected, Program.outtext(imgs, Program.loadsetting()));
            }
            finally
            {
                File.Delete(settingfile);
                File.Delete(filterfile);
            }
        }
    }
}
