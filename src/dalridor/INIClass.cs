using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace dalridor
{
    //ini文件读写，文件是GB2312编码
    public class INIClass
    {
        public string inipath;
        public INIClass(string path)
        {
            inipath = path;
        }
        public bool ExistINIFile()
        {
            return File.Exists(inipath);
        }
        List<string> readlines()
        {
            List<string> lines = new List<string>();
            if (ExistINIFile())
                lines.AddRange(File.ReadAllLines(inipath, Encoding.GetEncoding(936)));
            return lines;
        }
        //找到[section]下key所在的行，没有返回-1；sectionend返回这一节最后一行的下一行
        int findkey(List<string> lines, string section, string key, ref int sectionend)
        {
            bool insection = false;
            sectionend = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (insection)
                        return -1;
                    insection = string.Compare(line.Substring(1, line.Length - 2).Trim(), section, true) == 0;
                    if (insection)
                        sectionend = i + 1;
                    continue;
                }
                if (!insection)
                    continue;
                if (line.Length > 0)
                    sectionend = i + 1;
                int pos = line.IndexOf('=');
                if (pos > 0 && string.Compare(line.Substring(0, pos).Trim(), key, true) == 0)
                    return i;
            }
            return -1;
        }
        //没有返回""
        public string IniReadValue(string section, string key)
        {
            List<string> lines = readlines();
            int sectionend = -1;
            int i = findkey(lines, section, key, ref sectionend);
            if (i == -1)
                return "";
            return lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
        }
        public void IniWriteValue(string section, string key, string value)
        {
            List<string> lines = readlines();
            int sectionend = -1;
            int i = findkey(lines, section, key, ref sectionend);
            if (i >= 0)
                lines[i] = key + "=" + value;
            else if (sectionend >= 0)
                lines.Insert(sectionend, key + "=" + value);
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + value);
            }
            File.WriteAllLines(inipath, lines.ToArray(), Encoding.GetEncoding(936));
        }
    }
}
