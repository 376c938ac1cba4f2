using System;
using System.Text.RegularExpressions;
using dalridor;
using Xunit;

namespace orc_getchars.Tests
{
    //注册码检查：只验证它拒绝不是本机的码
    public class usercodetests
    {
        //每个数字写成一个字母，夹在校验字母中间
        static string code(string digits, char first)
        {
            string ret = "";
            foreach (char d in digits)
                ret += "Q" + (char)(first + d - '0');
            return ret;
        }

        [Fact]
        public void machine_code_is_ten_capital_letters()
        {
            string machine = belnelix_user_code.GetCPUMD5();
            Assert.Matches(new Regex("^[A-Z]{10}$"), machine);
            Assert.Equal(machine, belnelix_user_code.GetCPUMD5());
        }

        [Fact]
        public void codes_not_for_this_machine_are_refused()
        {
            string machine = belnelix_user_code.GetCPUMD5();
            //日期20261210，数字和14
            string[] bad = { null, "", "ABCDEFGHIJ", code("2026121014", 'A').ToLower(), "ABCDEFGHIJKLMNOPQRST", code("2026121099", 'A'), code("2026121014", 'A') };
            foreach (string c in bad)
            {
                int usedaynum = 77;
                Assert.Equal(1, belnelix_user_code.checkcodestr(c, machine, DateTime.Now, ref usedaynum));
                Assert.Equal(77, usedaynum);
                Assert.Equal(1, belnelix_user_code.checkcodestr_new(c, machine, DateTime.Now, ref usedaynum));
                Assert.Equal(77, usedaynum);
                Assert.Equal(-1, belnelix_user_code.checknamekeyword(c, machine));
            }
            int days = 77;
            Assert.Equal(1, belnelix_user_code.checkcodestr_new(code("2026121014", 'B'), machine, DateTime.Now, ref days));
            Assert.Equal(-1, belnelix_user_code.checknamekeyword(code("0001200003", 'A'), machine));
            Assert.Equal(77, days);
        }

        [Fact]
        public void surnames_have_positions()
        {
            surnamelist_usecode surnames = new surnamelist_usecode();
            Assert.Equal(0, surnames.getpos("赵"));
            Assert.Equal("王", surnames.getname(surnames.getpos("王")));
            int ouyang = surnames.getpos("欧阳");
            Assert.True(ouyang > 0);
            Assert.Equal("欧阳", surnames.getname(ouyang));
            Assert.Equal(-1, surnames.getpos("不"));
            Assert.Equal("", surnames.getname(-1));
            Assert.Equal("", surnames.getname(surnames.surname.Count));
        }
    }
}
