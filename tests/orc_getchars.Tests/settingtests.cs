using System;
using System.IO;
using System.Linq;
using System.Text;
using dalridor;
using orc_getchars;
using Xunit;

namespace orc_getchars.Tests
{
    //设置文件和ini读写，章节结束语
    public class settingtests
    {
        [Fact]
        public void settings_are_read_saved_and_read_again()
        {
            string dir = testpage.tempdir();
            string filename = dir + "\\setting.ini";
            programsetting created = new programsetting();
            created.loadinifile(dir);
            Assert.True(File.Exists(filename));

            File.WriteAllText(filename, "[chapter]\r\ndealwithchapterend=0\r\nchapterendstr=待续\r\nchapterendreplace=完\r\n"
                + "[section]\r\nsectionbranknum=4\r\nsectionbrankrow=3\r\n[bbsfilter]\r\nbaidufilter=1\r\nfilterlevel=2\r\nfilterstr=*\r\n"
                + "[macro]\r\nusemacro=1\r\n[ocr]\r\nfastocr=1\r\nocrpath=/tmp/ocr\r\n[other]\r\nkeep=1\r\n", Encoding.GetEncoding(936));
            programsetting setting = new programsetting();
            setting.loadinifile(dir);
            Assert.False(setting.dealwithchapter);
            Assert.Equal("待续", setting.chapterendstr);
            Assert.Equal("完", setting.chapterendreplace);
            Assert.Equal(4, setting.sectionbranknum);
            Assert.Equal(3, setting.sectionbrankrow);
            Assert.True(setting.bbsfilter);
            Assert.Equal(2, setting.filterlevel);
            Assert.Equal("*", setting.filterstr);
            Assert.True(setting.usemacro);
            Assert.True(setting.fastocr);
            Assert.Equal("/tmp/ocr", setting.ocrpath);

            setting.dealwithchapter = true;
            setting.chapterendstr = "未完待续";
            setting.filterlevel = 5;
            setting.usemacro = false;
            Assert.True(setting.saveinifile());
            programsetting again = new programsetting();
            again.loadinifile(dir);
            Assert.True(again.dealwithchapter);
            Assert.Equal("未完待续", again.chapterendstr);
            Assert.Equal(5, again.filterlevel);
            Assert.False(again.usemacro);
            Assert.Equal("/tmp/ocr", again.ocrpath);
            Assert.Contains("keep=1", File.ReadAllLines(filename));

            //手改坏的数字不用，保留默认值；没读过设置文件存不了
            File.WriteAllText(filename, "[section]\r\nsectionbranknum=两\r\n[bbsfilter]\r\nbaidufilter=是\r\nfilterlevel=3\r\n", Encoding.GetEncoding(936));
            programsetting edited = new programsetting();
            edited.loadinifile(dir);
            Assert.Equal(2, edited.sectionbranknum);
            Assert.False(edited.bbsfilter);
            Assert.Equal(3, edited.filterlevel);
            Assert.False(new programsetting().saveinifile());
        }

        [Fact]
        public void iniclass_reads_adds_and_replaces()
        {
            string filename = Path.Combine(testpage.tempdir(), "a.ini");
            File.WriteAllText(filename, "; 注释\r\n[one]\r\nkey=旧值\r\nother=2\r\n\r\n[two]\r\nkey=3\r\n", Encoding.GetEncoding(936));
            INIClass ini = new INIClass(filename);
            Assert.True(ini.ExistINIFile());
            Assert.Equal("旧值", ini.IniReadValue("one", "key"));
            Assert.Equal("3", ini.IniReadValue("two", "key"));
            Assert.Equal("", ini.IniReadValue("one", "missing"));
            Assert.Equal("", ini.IniReadValue("three", "key"));

            ini.IniWriteValue("one", "key", "新值");
            ini.IniWriteValue("one", "added", "4");
            ini.IniWriteValue("three", "key", "5");
            Assert.Equal("新值", ini.IniReadValue("one", "key"));
            Assert.Equal("4", ini.IniReadValue("one", "added"));
            Assert.Equal("5", ini.IniReadValue("three", "key"));
            Assert.Equal("3", ini.IniReadValue("two", "key"));
            string[] lines = File.ReadAllLines(filename, Encoding.GetEncoding(936));
            Assert.Equal("; 注释", lines[0]);
            Assert.Equal(1, lines.Count(l => l == "[three]"));
            Assert.True(Array.IndexOf(lines, "added=4") < Array.IndexOf(lines, "[two]"));
            Assert.False(new INIClass(filename + ".none").ExistINIFile());
        }

        //章节结束语换成设置里的文字，括号一起换掉
        [Fact]
        public void chapter_end_is_replaced()
        {
            programsetting setting = new programsetting();
            setting.chapterendreplace = "本章完";
            string[] ending = testpage.page1.Concat(testpage.page2).Concat(new[] { "　　大家都回家去了。（未完待续）" }).ToArray();
            string text = testpage.ocrpage(ending).outchars_publish(setting);
            Assert.EndsWith("大家都回家去了。本章完", text);

            ending[ending.Length - 1] = "　　大家都回家去了。未完待续";
            Assert.EndsWith("大家都回家去了。本章完", testpage.ocrpage(ending).outchars_publish(setting));
            setting.dealwithchapter = false;
            Assert.EndsWith("大家都回家去了。未完待续", testpage.ocrpage(ending).outchars_publish(setting));
        }
    }
}
