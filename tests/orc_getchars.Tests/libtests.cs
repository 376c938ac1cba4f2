using System;
using System.Collections.Generic;
using System.IO;
using orc_getchars;
using Xunit;

namespace orc_getchars.Tests
{
    //字库：做、补、存、读、挑最合适的；点阵的规则
    public class libtests
    {
        static string recognize(char_lattice_list word, string[] lines)
        {
            imgcharlist page = new imgcharlist();
            page.loadimg(testpage.savegif(lines), word.yuzhi, false, word.maxwidth, word.maxheight, 0);
            int linepoistion = 0;
            page.findchar(word, ref linepoistion, new List<char_lattice>());
            return page.outchars_publish(new programsetting());
        }

        [Fact]
        public void initword_builds_characters_digits_and_letters()
        {
            char_lattice_list word = new char_lattice_list();
            word.initword("宋体", 12, 170);
            Assert.True(word.showcount() > 6000);
            Assert.Equal(10, word.shownumcount());
            Assert.Equal(52, word.showcharcount());
            Assert.Equal('A', word.findchar('A').showchar());
            Assert.Equal('清', word.findchar('清').showchar());
        }

        [Fact]
        public void saved_library_recognizes_the_same_page()
        {
            char_lattice_list word = new char_lattice_list();
            word.initword("宋体", 12, 170);
            string dir = testpage.tempdir();
            Assert.True(word.savetofile_Compress(Path.Combine(dir, "word.hkw")));
            Assert.True(word.savetofile(Path.Combine(dir, "word.plain")));

            char_lattice_list compress = new char_lattice_list();
            Assert.True(compress.loadfromfile_Compress(Path.Combine(dir, "word.hkw")));
            char_lattice_list plain = new char_lattice_list();
            Assert.True(plain.loadfromfile(Path.Combine(dir, "word.plain")));
            Assert.Equal(word.showcount(), compress.showcount());
            Assert.Equal(testpage.text(testpage.page1), recognize(compress, testpage.page1));
            Assert.Equal(testpage.text(testpage.page1), recognize(plain, testpage.page1));
            Assert.False(plain.loadfromfile(Path.Combine(dir, "missing.hkw")));
            //没有字体和字号的文件不是字库
            Assert.True(dalridor.belnelix_classsave_function.savetofile(Path.Combine(dir, "empty.hkw"), new byte[0]));
            Assert.False(plain.loadfromfile(Path.Combine(dir, "empty.hkw")));
        }

        [Fact]
        public void supplyword_adds_only_missing_characters()
        {
            char_lattice_list word = new char_lattice_list();
            word.initword("宋体", 12, 170);
            //库里都有的字一个也不加（findchar顺便去掉重复的字）
            word.supplyword("宋体");
            int total = word.showcount();
            word.delchar('春');
            word.delchar('风');
            Assert.Null(word.findchar('春'));
            word.supplyword("宋体");
            Assert.Equal(total, word.showcount());
            Assert.NotNull(word.findchar('春'));
        }

        [Fact]
        public void setbestlist_picks_library_of_page_size()
        {
            char_lattice_lists words = new char_lattice_lists();
            words.initaddword("宋体", 12, 170);
            words.initaddword("宋体", 16, 170);
            imgcharlist page = new imgcharlist();
            page.loadimg(testpage.savegif(testpage.page1, null, 16), 170, false, 32, 32, 0);
            Assert.True(words.setbestlist(page.gettestchar()));
            Assert.Same(words.lists[1], words.bestlist);
        }

        [Fact]
        public void start_writes_word_file_when_absent_then_loads_it()
        {
            string filename = testpage.besideexe("word.hkw");
            File.Delete(filename);
            char_lattice_lists built = Program.loadword();
            Assert.True(File.Exists(filename));
            DateTime written = File.GetLastWriteTimeUtc(filename);
            char_lattice_lists loaded = Program.loadword();
            Assert.Equal(written, File.GetLastWriteTimeUtc(filename));
            Assert.Equal(filename, loaded.fromfilename);
            Assert.Equal(built.bestlist.showcount(), loaded.bestlist.showcount());
        }

        //从页面上切下来的字和单独画的字放在同一个点阵上
        [Fact]
        public void putter_places_page_glyph_like_font_glyph()
        {
            char_lattice_list word = new char_lattice_list();
            word.initword("宋体", 12, 170);
            imgcharlist page = new imgcharlist();
            page.loadimg(testpage.savegif(testpage.page2), 170, false, 17, 17, 0);
            singlecharposition first = page.charslistfromimg.chars[0].rowchars[0];
            char_lattice cut = page.getsingle(first.beg_height, first.end_height, first.ben_char_w, first.end_char_w);
            Assert.Equal(word.findchar('清').lattice, cut.lattice);
            Assert.Equal(word.findchar('清').show_weight(), cut.show_weight());
        }

        //相似度：对的字排第一，错开一个点也认得
        [Fact]
        public void similarity_ranks_right_character_and_tolerates_shift()
        {
            char_lattice_list word = new char_lattice_list();
            word.initword("宋体", 12, 170);
            pointnumindex numindex = new pointnumindex();
            int similarnum = 0;
            char_lattice gan = word.findchar('干');
            char_lattice qian = word.findchar('千');
            Assert.Equal(1.0, gan.similarityface(gan, ref similarnum, numindex));
            Assert.True(gan.similarityface(gan, ref similarnum, numindex) > qian.similarityface(gan, ref similarnum, numindex));

            //往右错开一个点
            char_lattice moved = new char_lattice();
            for (int i = 0; i < 128; i++)
                moved.lattice[i] = (byte)((gan.lattice[i] >> 1) | (i % 4 > 0 ? (gan.lattice[i - 1] & 1) << 7 : 0));
            Assert.True(gan.similarityface(moved, ref similarnum, numindex) < 0.8);
            Assert.Equal(1.0, gan.similarity_oppositionmalposition(moved, ref similarnum, numindex));
            Assert.Equal(1.0, moved.similaritymalposition(gan, ref similarnum, numindex));
            Assert.False(new char_lattice().init(new byte[0], new charstore()));
        }
    }
}
