using System;
using System.IO;

namespace dalridor
{
    //文件读写
    public class belnelix_file_operate
    {
        //读不出来返回null
        public static byte[] readfile(string filename)
        {
            try
            {
                return File.ReadAllBytes(filename);
            }
            catch
            {
                return null;
            }
        }
        public static bool savefile(string filename, byte[] con)
        {
            try
            {
                File.WriteAllBytes(filename, con);
                return true;
            }
            catch
            {
                return false;
            }
        }
        //先写临时文件，再换掉原来的文件
        public static bool savefile(string filename, string tempfilename, byte[] con)
        {
            if (!savefile(tempfilename, con))
                return false;
            try
            {
                if (File.Exists(filename))
                    File.Delete(filename);
                File.Move(tempfilename, filename);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
