/*
 * Keeps the program's options with built-in defaults, reads them from setting.ini in a given
 * folder and writes them back. loadinifile must run first: it creates an empty setting.ini when
 * none exists and opens it, and saveinifile uses that same INIClass, so calling it before loading
 * throws inside its try and returns false. Reading keeps a default whenever a text value is empty
 * or a number or flag is not an integer; flags are true for any integer above 0.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace orc_getchars
{
    public class programsetting
    {
        dalridor.INIClass inifile;

        /// <summary>
        /// Stored under the key baidufilter in section bbsfilter.
        /// </summary>
        public Boolean bbsfilter = false;
        public int filterlevel = 1;//级别
        public String filterstr = "悳";//过滤字符
        /// <summary>
        /// Stored under the key dealwithchapterend in section chapter.
        /// </summary>
        public Boolean dealwithchapter = true;//拆分字符串
        public String chapterendstr = "未完待续";
        public String chapterendreplace = "";

        /// <summary>
        /// Both are read as plain integers with no range check, so zero and negative values are
        /// accepted.
        /// </summary>
        public int sectionbranknum = 2;
        public int sectionbrankrow = 1;

        public Boolean usemacro = false;
        public Boolean fastocr = false;
        public String ocrpath = "";//ocr路径

        /// <summary>
        /// Folder and file name are joined with a backslash, so a trailing backslash in exefilepath
        /// gives a doubled one.
        /// </summary>
        public void loadinifile(string exefilepath)
        {
            //启动时，自动建立setting.ini的空文件
            String filename = exefilepath + "\\setting.ini";
            if (File.Exists(filename) == false)
            {
                // Writing the empty string makes a zero-length file, so the reads below find no
                // keys and every default stays.
                dalridor.belnelix_file_operate.savefile(filename, Encoding.GetEncoding(936).GetBytes(""));
            }
            
            inifile = new dalridor.INIClass(exefilepath + "\\setting.ini");
            if (inifile.ExistINIFile() == false)
            {
                return;
            }
            //[chapter]
            //dealwithchapterend=0
            //chapterendstr=未完待续
            int num;//不是整数的值不用，保留默认值
            String inival = inifile.IniReadValue("chapter", "dealwithchapterend");
            if (int.TryParse(inival, out num))
            {
                if (num > 0)
                    dealwithchapter = true;
                else
                    dealwithchapter = false;
            }
            inival = inifile.IniReadValue("chapter", "chapterendstr");
            // Empty strings are ignored, so text options cannot be cleared through the file: an
            // empty chapterendstr saved by saveinifile comes back as its default on the next load.
            if (inival != null && inival.Length != 0)
            {                
                chapterendstr = inival;
            }
            inival = inifile.IniReadValue("chapter", "chapterendreplace");
            if (inival != null && inival.Length != 0)
            {
                chapterendreplace = inival;
            }


            inival = inifile.IniReadValue("section", "sectionbranknum");
            if (int.TryParse(inival, out num))
            {
                sectionbranknum = num;
            }
            inival = inifile.IniReadValue("section", "sectionbrankrow");
            if (int.TryParse(inival, out num))
            {
                sectionbrankrow = num;
            }
            


            //[bbsfilter]
            //baidufilter=0
            //filterlevel=1
            //filterstr=悳
            inival = inifile.IniReadValue("bbsfilter", "baidufilter");
            if (int.TryParse(inival, out num))
            {
                if (num > 0)
                    bbsfilter = true;
                else
                    bbsfilter = false;
            }
            inival = inifile.IniReadValue("bbsfilter", "filterlevel");
            if (int.TryParse(inival, out num))
            {
                filterlevel = num;
            }
            inival = inifile.IniReadValue("bbsfilter", "filterstr");
            if (inival != null && inival.Length != 0)
            {
                filterstr = inival;
            }
            //[macro]
            //usemacro=0
            inival = inifile.IniReadValue("macro", "usemacro");
            if (int.TryParse(inival, out num))
            {
                if (num > 0)
                    usemacro = true;
                else
                    usemacro = false;
            }
            //[ocr]
            //fastocr=0
            //ocrpath=
            inival = inifile.IniReadValue("ocr", "fastocr");
            if (int.TryParse(inival, out num))
            {
                if (num > 0)
                    fastocr = true;
                else
                    fastocr = false;
            }
            inival = inifile.IniReadValue("ocr", "ocrpath");
            if (inival != null && inival.Length != 0)
            {
                ocrpath = inival;
            }
        }
        /// <summary>
        /// Writes every option, flags as 1 or 0 and numbers as decimal text, under the same
        /// sections and keys loadinifile reads. Returns false if the file is gone or any write
        /// throws; writes already made are not undone.
        /// </summary>
        public Boolean saveinifile()
        {
            try
            {
                if (inifile.ExistINIFile() == false)
                {
                    return false;
                }
                inifile.IniWriteValue("chapter", "chapterendstr", chapterendstr);
                inifile.IniWriteValue("chapter", "chapterendreplace", chapterendreplace);
                if (dealwithchapter == true)
                {
                    inifile.IniWriteValue("chapter", "dealwithchapterend", "1");
                }
                else
                {
                    inifile.IniWriteValue("chapter", "dealwithchapterend", "0");
                }

                

                inifile.IniWriteValue("section", "sectionbranknum", sectionbranknum.ToString());
                inifile.IniWriteValue("section", "sectionbrankrow", sectionbrankrow.ToString());
                

                if (bbsfilter == true)
                {
                    inifile.IniWriteValue("bbsfilter", "baidufilter", "1");
                }
                else
                {
                    inifile.IniWriteValue("bbsfilter", "baidufilter", "0");
                }
                inifile.IniWriteValue("bbsfilter", "filterlevel", filterlevel.ToString());
                inifile.IniWriteValue("bbsfilter", "filterstr", filterstr);

                if (usemacro == true)
                {
                    inifile.IniWriteValue("macro", "usemacro", "1");
                }
                else
                {
                    inifile.IniWriteValue("macro", "usemacro", "0");
                }
                if (fastocr == true)
                {
                    inifile.IniWriteValue("ocr", "fastocr", "1");
                }
                else
                {
                    inifile.IniWriteValue("ocr", "fastocr", "0");
                }
                inifile.IniWriteValue("ocr", "ocrpath", ocrpath);
                return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
