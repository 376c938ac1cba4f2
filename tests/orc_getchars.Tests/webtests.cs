using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using dalridor;
using Xunit;

namespace orc_getchars.Tests
{
    //dalridor：下载、按规则提取内容、链接、HTML转WML、GB2312字符
    public class webtests
    {
        static byte[] gb(string s)
        {
            return testserver.gb(s);
        }

        //按路径回答的网站
        static testserver site(Dictionary<string, byte[]> pages)
        {
            return new testserver(context =>
            {
                byte[] body;
                if (!pages.TryGetValue(context.Request.Url.AbsolutePath, out body))
                    return false;
                testserver.send(context, body);
                return true;
            });
        }

        [Fact]
        public void download_follows_redirect_and_inflates_gzip()
        {
            byte[] page = gb("<html><body>正文内容</body></html>");
            MemoryStream packed = new MemoryStream();
            using (GZipStream zip = new GZipStream(packed, CompressionMode.Compress, true))
                zip.Write(page, 0, page.Length);
            using (testserver server = new testserver(context =>
            {
                switch (context.Request.Url.AbsolutePath)
                {
                    case "/dir/b.html":
                        testserver.send(context, page);
                        return true;
                    case "/a.html":
                        context.Response.StatusCode = 302;
                        context.Response.AddHeader("Location", "/dir/b.html");
                        return true;
                    case "/z.html":
                        context.Response.AddHeader("Content-Encoding", "gzip");
                        testserver.send(context, packed.ToArray());
                        return true;
                }
                return false;
            }))
            {
                belnelix_http http = new belnelix_http();
                Assert.True(http.initurl(server.root + "dir/b.html"));
                Assert.Equal("127.0.0.1", http.ip);
                Assert.Equal("/dir/b.html", http.childurl);
                Assert.True(http.autodownload());
                Assert.Equal(page, http.htmlcontent);
                Assert.Equal(200, http.http_estate());
                Assert.Equal("text/html; charset=gb2312", http.head_estateline("Content-Type"));
                Assert.Equal("", http.head_estateline("Location"));

                bool redirected = true;
                http.initurl(server.root + "dir/b.html");
                Assert.True(http.autodownload(ref redirected));
                Assert.False(redirected);
                http.initurl(server.root + "a.html");
                Assert.True(http.autodownload(ref redirected));
                Assert.True(redirected);
                Assert.Equal(server.root + "dir/b.html", http.sourceurl);
                Assert.Equal(page, http.htmlcontent);
                http.initurl(server.root + "a.html");
                Assert.True(http.autodownload());
                Assert.Equal(page, http.htmlcontent);

                http.initurl(server.root + "z.html");
                Assert.True(http.autodownload());
                Assert.Equal(page, http.htmlcontent);
                http.initurl(server.root + "z.html");
                Assert.True(http.autodownload(ref redirected));
                Assert.Equal(page, http.htmlcontent);

                http.initurl(server.root + "none.html");
                Assert.False(http.autodownload());
                Assert.Equal(404, http.http_estate());
                Assert.False(http.initurl("ftp://127.0.0.1/a"));
                Assert.False(http.initurl("http://" + new string('a', 300) + "/"));
                //域名先解析出IPv6地址时，还是用IPv4地址连接
                Assert.True(http.initurl("http://localhost/"));
                Assert.Equal("127.0.0.1", http.ip);
            }
        }

        static Dictionary<string, byte[]> book()
        {
            string head = "<html><head><title>书</title></head><body><div id=\"nav\"><a href=\"/\">首页</a></div>";
            return new Dictionary<string, byte[]>
            {
                { "/book/1.html", gb(head + "<div id=\"content\"><!-- 注释 -->第一页的正文，\r\n<b>春风</b>  吹过。"
                    + "<script>var a=\"脚本\";</script><style>p { color: red }</style>"
                    + "<select><option value=\"2.html\">第二页</option></select><img src=\"pic/1.gif\"></div>"
                    + "<a href=\"2.html\">下一页</a></body></html>") },
                { "/book/2.html", gb(head + "<div id=\"content\">第二页的正文。</div><a href=\"1.html\">上一页</a><a href=\"3.html\">下一页</a></body></html>") },
                { "/book/3.html", gb(head + "<div id=\"content\">第三页的正文。</div><a href=\"2.html\">上一页</a></body></html>") },
                { "/book/english.html", gb(head + "<div id=\"content\">no chinese here</div></body></html>") }
            };
        }

        //像规则编辑那样做一套规则：截取正文，删标签，抓图片，下一页
        static distillcontent rules()
        {
            distillcontent distill = new distillcontent();
            distill.addcatchlist();
            distill.catchlist[0].catchrule.opreates[0].operate_change(0x80, "<div id=\"content\">", "</div>");
            distill.catchlist[0].dealwithrule.add_operate(new operate_single(4, gb("<img"), gb("src")));
            distill.multigather.add_operate(new operate_single(5, gb("<a[^>]*?>下一页</a>"), gb("")));
            distill.setfistposion(0);
            return distill;
        }

        [Fact]
        public void content_is_extracted_by_rules_over_next_pages()
        {
            using (testserver server = site(book()))
            {
                string picture = "<img src=\"" + server.root + "book/pic/1.gif\" /><br/>";
                distillcontent distill = rules();
                int catchnum = 0;
                Assert.True(distill.getcontent(server.root + "book/1.html", ref catchnum, false));
                Assert.Equal(1, catchnum);
                Assert.Equal("第一页的正文，春风 吹过。" + picture, distill.catchlist[0].result);
                Assert.True(distill.catchlist[0].checkresult);

                distill.multirun = 1;
                Assert.True(distill.getcontent(server.root + "book/1.html", ref catchnum, true));
                Assert.Equal(3, catchnum);
                Assert.Equal("第一页的正文，春风 吹过。" + picture + "第二页的正文。第三页的正文。", distill.catchlist[0].result);

                Assert.False(distill.getcontent(server.root + "book/english.html", ref catchnum, true));
                Assert.False(distill.catchlist[0].checkresult);
                Assert.False(distill.getcontent(server.root + "book/none.html", ref catchnum, false));
                Assert.Equal(0, catchnum);
            }

            //下一页被重定向：图片地址按重定向后的地址补全
            Dictionary<string, byte[]> moved = book();
            moved["/moved/2.html"] = gb("<html><body><div id=\"content\">第二页的正文。<img src=\"pic/2.gif\"></div></body></html>");
            using (testserver server = new testserver(context =>
            {
                byte[] body;
                if (context.Request.Url.AbsolutePath == "/book/2.html")
                    context.Response.Redirect("/moved/2.html");
                else if (moved.TryGetValue(context.Request.Url.AbsolutePath, out body))
                    testserver.send(context, body);
                else
                    return false;
                return true;
            }))
            {
                distillcontent distill = rules();
                distill.multirun = 1;
                int catchnum = 0;
                Assert.True(distill.getcontent(server.root + "book/1.html", ref catchnum, true));
                Assert.EndsWith("第二页的正文。<img src=\"" + server.root + "moved/pic/2.gif\" /><br/>", distill.catchlist[0].result);
            }
        }

        [Fact]
        public void rules_and_fetched_pages_are_kept()
        {
            string dir = testpage.tempdir();
            string rulefile = Path.Combine(dir, "rule.hkw");
            string hisfile = Path.Combine(dir, "his.hkw");
            string url;
            string expected;
            using (testserver server = site(book()))
            {
                url = server.root + "book/1.html";
                distillcontent distill = rules();
                distill.catchlist[0].dealwithrule.add_operate(new operate_single(2, gb("春风"), gb("")));
                distill.multirun = 1;
                distill.rulename = "测试规则";
                Assert.True(distill.savetofile(rulefile));
                int catchnum = 0;
                Assert.True(distill.getcontent(url, ref catchnum, true));
                expected = distill.catchlist[0].result;
                Assert.StartsWith("第一页的正文， 吹过。", expected);
                his_url_save his = new his_url_save();
                his.savehtmlfromstore(url, distill.htmltemp);
                Assert.True(his.savetofile(hisfile));
            }

            //服务器已经关了：从保存的网页取内容
            his_url_save loadedhis = new his_url_save();
            Assert.True(loadedhis.loadfromfile(hisfile));
            Assert.Equal(url, loadedhis.url);
            Assert.Equal(3, loadedhis.content.list.Count);
            htmlcontentlist copy = new htmlcontentlist();
            Assert.Equal(3, copy.init(loadedhis.content.madetobyte()));

            distillcontent loaded = new distillcontent();
            Assert.True(loaded.loadfromfile(rulefile));
            Assert.Equal("测试规则", loaded.rulename);
            loaded.loadhissave(loadedhis);
            int num = 0;
            Assert.True(loaded.getcontent(url, ref num, true));
            Assert.Equal(3, num);
            Assert.Equal(expected, loaded.catchlist[0].result);

            //改了规则覆盖原来的文件
            loaded.catchlist[0].maxlen = 5;
            Assert.True(loaded.coveroldrule());
            distillcontent covered = new distillcontent();
            Assert.True(covered.loadfromfile(rulefile));
            Assert.Equal(5, covered.catchlist[0].maxlen);
            covered.loadhissave(loadedhis);
            Assert.False(covered.getcontent(url, ref num, false));
            Assert.False(new distillcontent().coveroldrule());
            Assert.False(covered.loadfromfile(rulefile + ".none"));

            //空的内容也存下来，读回来名字还在
            belnelix_classsave_function save = new belnelix_classsave_function();
            save.addsingle("empty", new byte[0]);
            save.addsingle("text", gb("字"));
            save.addsingle("null", null);
            belnelix_classsave_function read = new belnelix_classsave_function();
            read.initfrombyte(save.makebyte());
            Assert.Equal(3, read.savelist.Count);
            Assert.Empty(read.savelist[read.find("null", 0)].con);
            Assert.True(belnelix_classsave_function.savefile_Compress(Path.Combine(dir, "empty.hkw"), new byte[0], 2));
            Assert.Empty(belnelix_classsave_function.loadtofile_Compress(Path.Combine(dir, "empty.hkw")));
        }

        [Fact]
        public void links_are_caught_and_made_absolute()
        {
            byte[] parent = gb("http://books.example/a/b/c.html?id=1");
            catchurllist links = new catchurllist();
            Assert.Equal(3, links.catchurl("前面<a class=\"x\" href=\"d.html\">第<b>二</b>章</a><ol><li value=\"4\">四</li></ol><select><option value='../e.html'>第三章</option></select>"
                + "<a href=\"http://other.example/f.html\">外面</a><a name=\"top\">顶</a>", parent));
            Assert.Equal("http://books.example/a/b/d.html", links.urllist[0].showurl());
            Assert.Equal("第二章", links.urllist[0].showlabel());
            Assert.Equal("http://books.example/a/e.html", links.urllist[1].showurl());
            Assert.Equal("第三章", links.urllist[1].showlabel());
            Assert.Equal("http://other.example/f.html", links.urllist[2].showurl());
            Assert.Equal(1, links.catchurl(gb("<a href=\"/g.html\">根</a>"), parent));
            Assert.Equal("http://books.example/g.html", links.urllist[0].showurl());

            Func<string, string> add = url => Encoding.GetEncoding(936).GetString(html_operate.bytes_addhttp(gb(url), parent));
            Assert.Equal("http://x.example/y.html", add("http://x.example/y.html"));
            Assert.Equal("http://books.example/a/b/d.html", add("d.html"));
            Assert.Equal("http://books.example/a/b/d.html", add("./d.html"));
            Assert.Equal("http://books.example/a/d.html", add("../d.html"));
            Assert.Equal("http://books.example/d.html", add("/d.html"));
            Assert.Equal("http://books.example/a/b/c.html?p=2&q=3", add("?p=2&amp;q=3"));
            Assert.Null(html_operate.bytes_addhttp(gb(""), parent));

            byte[] page = gb("<html><head><base href=\"http://mirror.example/x/\"></head><body></body></html>");
            Assert.Equal("http://mirror.example/x/", Encoding.GetEncoding(936).GetString(belnelix_distill_function.getbaseurl(page, parent)));
            Assert.Null(belnelix_distill_function.getbaseurl(gb("<html><head></head></html>"), parent));

            GetQueryString query = new GetQueryString("http://books.example/read.php?book=12&page=7");
            Assert.Equal("12", query.getguery("book"));
            Assert.Equal("7", query.getguery("page"));
            Assert.Null(query.getguery("chapter"));
        }

        [Fact]
        public void html_is_converted_to_wml()
        {
            Assert.Equal("标题　＆&lt;b&gt;粗&lt;/b&gt;&quot;引&quot;&apos;a－b＆hellip;",
                belnelix_htmltowml.htmltowmltitle(gb("标题&nbsp;&<b>粗</b>\"引\"'a-b&hellip;")));
            Assert.Equal("正文<br/>“好”→&amp;<img src=\"http://books.example/1.gif\" /><a href=\"2.html\">下一页</a><br/>&lt;p&gt;＆完",
                belnelix_htmltowml.htmltowmlcontent(gb("正文<br/>&ldquo;好&rdquo;&rarr;&amp;<img src=\"http://books.example/1.gif\" /><a href=\"2.html\">下一页</a><p>&完")));
            Assert.Equal("", belnelix_htmltowml.htmltowmlcontent(null));
            Assert.Equal("春a　b", belnelix_htmltowml.htmltowmltitle(gb("春a b")));
            Assert.Equal("春a　b", belnelix_htmltowml.htmltowmlcontent(gb("春a b")));
            Assert.Equal("&lt;img　src=&quot;1.gif&quot;<br/>&lt;a　href=&quot;2.html&quot;&gt;下页",
                belnelix_htmltowml.htmltowmlcontent(gb("<img src=\"1.gif\"<br/><a href=\"2.html\">下页")));
        }

        [Fact]
        public void gb2312_fingerprint_and_wap_test()
        {
            string text = "春风吹过山岗，河水静静地流";
            byte[] page = gb("<html><body><p>" + text + "</p><p>春风</p>abc</body></html>");
            string chars = html_operate.getCode(html_operate.html_get_character(page));
            string expected = new string(text.Where(c => c != '，').Distinct().OrderBy(c => c).ToArray());
            Assert.Equal(expected, new string(chars.OrderBy(c => c).ToArray()));
            Assert.Null(html_operate.getCode(new byte[10]));
            //最后一个字只有前一个字节
            Assert.Equal(html_operate.html_get_character(page), html_operate.html_get_character(page.Concat(new byte[] { 0xb4 }).ToArray()));

            Assert.Equal("正文文字结束", Encoding.GetEncoding(936).GetString(html_operate.html_get_straight_matter(
                gb("<p>正文<a href=\"x.html\">链接</a>文字<anchor>锚点<go href=\"y\"/></anchor>结束</p>"))));
            Assert.Equal("正文", Encoding.GetEncoding(936).GetString(html_operate.html_get_straight_matter(gb("正文<"))));

            Assert.True(html_operate.IfWap(gb("<?xml version=\"1.0\"?><wml><card>卡片</card></wml>")));
            Assert.True(html_operate.IfWap(gb("<!DOCTYPE wml PUBLIC \"-//WAPFORUM//DTD WML 1.1//EN\">")));
            Assert.True(html_operate.IfWap(gb("<wml><card>卡片</card></wml>")));
            Assert.False(html_operate.IfWap(gb("<html><body>网页</body></html>")));
        }
    }
}
