/*
 * Builds a machine fingerprint and the letter codes tied to it. GetCPUInfo joins the D: volume
 * serial, total physical memory, the C: and D: sizes and a processor id, and EncryptCode hashes
 * that string to ten capital letters. Every code generator and checker first passes its cpucode
 * through mademark. The generators and checkers come in matching pairs: getcodestr/checkcodestr,
 * getcodestr_new/checkcodestr_new and getnamecodestr/checknamekeyword. Each generator interleaves
 * the marked letters with encoded date or surname digits, and its checker splits them apart again.
 */
using System;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace dalridor
{
    class belnelix_user_code
    {
        /// <summary>
        /// Binds the Win32 call that fills a MEMORY_INFO, so the struct's field order must match
        /// what the call writes.
        /// </summary>
        [DllImport("kernel32 ")]
        public static extern void GlobalMemoryStatus(ref MEMORY_INFO meminfo);
        #region += 用于code生成
        //获取CPUCode
        public static string GetCPUMD5()
        {
            // Always ten capital letters, however long the fingerprint, because EncryptCode keeps
            // only a 32-bit slice of the hash.
            return EncryptCode(GetCPUInfo());
        }

        //获取硬盘ID
        public static string GetDiskVolumeSerialNumber()
        {
            // Reads drive D:'s volume serial through WMI; any failure, such as a machine with no
            // D: drive, yields an empty string so the fingerprint still builds.
            try{
                ManagementClass network; ManagementObject disk;
                network = new ManagementClass("Win32_NetworkAdapterConfiguration");
                disk = new ManagementObject("win32_logicaldisk.deviceid=\"d:\"");
                disk.Get();
                return disk.GetPropertyValue("VolumeSerialNumber").ToString();}
            catch{
                return "";
            }
        }
        //获取CPU码
        private static string GetCPUInfo()
        {
            // Parts are appended in a fixed order, so reordering them changes every code derived
            // from this machine.
            string cpucode = "";
            try{
            cpucode=GetDiskVolumeSerialNumber();
            MEMORY_INFO memory;
            memory = new MEMORY_INFO();
            GlobalMemoryStatus(ref memory);
            cpucode+=memory.dwTotalPhys.ToString();
            try{
            DriveInfo driveInfo = new DriveInfo("c:");
            if(driveInfo.IsReady){
            cpucode += driveInfo.TotalSize.ToString();
                }
            driveInfo = new DriveInfo("d:");
            if (driveInfo.IsReady){
            cpucode += driveInfo.TotalSize.ToString();
                }
                
            }catch{}
            }catch { }
            try{
            ManagementClass mc = new ManagementClass("Win32_Processor");
            // Only the first processor's id is added, since the method returns as soon as one is
            // read; a null property throws and leaves the string built so far.
            ManagementObjectCollection moc = mc.GetInstances();foreach (ManagementObject mo in moc){
                    {
                    cpucode += mo.Properties["ProcessorId"].Value.ToString();return cpucode;
                    }
                }}catch { }
            return cpucode;
        }

        //MD5加密
        private static string EncryptCode(string message)
        {
            // Hashes the code page 936 bytes with MD5, keeps the first four bytes as an Int32,
            // XORs them with a fixed constant and turns the decimal text into letters.
            MD5 md5 = MD5.Create();
            byte[] result = md5.ComputeHash(Encoding.GetEncoding(936).GetBytes(message));
            Int32 hashnum=BitConverter.ToInt32(result, 0);
            hashnum ^= 558065031;
            string newcode=hashnum.ToString();
            newcode += "0000000000";
            string returnstr = "";
            for (int i = 0; i < 10; i++ )
            {
                char c = newcode[i];
                // Digits map by adding 17 ('0' to 'A', '9' to 'J'); a minus sign can only sit at
                // index 0 and becomes 'A'. Example: -123 pads to "-123000000" and gives
                // "ABCDAAAAAA".
                if (c >='0' && c <='9')
                {
                    returnstr += ((char)(17 + c));
                }
                else
                    returnstr +=((char)(65+i));
            }
            return returnstr;
            
        }
        private static string mademark(string con)
        {
            char[] conc=con.ToCharArray();
            // Needs at least ten characters. After all five passes, positions 0 to 4 hold the
            // original characters 5 to 9, positions 5 to 9 keep their own, and positions 0, 6 and
            // 8 end up mirrored across the alphabet ('B' becomes 'Y').
            for (int i = 0; i < 5; i++)
            {
                char c=conc[i];
                conc[i]=conc[i+5];
                conc[i+5]=conc[i];
                c = (char)('Z' - conc[i * 2] + 'A');
                conc[i * 2] = c;
            }
            // Each character code is weighted by 10^i plus i and summed into a 32-bit unsigned
            // total.
            UInt32 sum=0;
            for (int i = 0; i <10; i++ )
            {
                sum += (UInt32)((UInt32)(conc[i]) * (Math.Pow(10, i))+i);
            }
            string newcode = sum.ToString();
            // Digits map with an offset of 18 ('0' to 'B', '9' to 'K') and padding slots become
            // 'A'+i, so the result is ten capital letters no higher than 'K'.
            newcode += "aaaaaaaaaa";
            string returnstr = "";
            for (int i = 0; i < 10; i++)
            {
                char c = newcode[i];
                if (c >= '0' && c <= '9')
                {
                    returnstr += ((char)(17 + c+1));
                }
                else
                    returnstr += ((char)('A' + i));
            }

            
            return returnstr;
        }
        /// <summary>
        /// 获取新的code
        /// </summary>
        /// <param name="cpucode"></param>
        /// <param name="lastdate"></param>
        /// <returns></returns>
        public static string getcodestr_new(string cpucode,DateTime lastdate)
        {
            // Even output positions hold the marked code shifted up by the checksum's last digit.
            // Odd positions hold the eight date digits and two checksum digits, each offset by 18,
            // so '0' becomes 'B'.
            cpucode = mademark(cpucode);
            string date = lastdate.ToString("yyyyMMdd");
            // The checksum is the sum of the eight date digits written as two digits; a sum of 7
            // appends "07", and a sum of 37 appends "37" and shifts every code letter by 7.
            int ct=0;
            foreach (char c in date)
            {
                ct+=Convert.ToInt32(c.ToString());
            }
            ct %= 100;
            if (ct < 10)
            {
                date += "0";
                date += ct.ToString();
            }
            else
                date += ct.ToString();
            ct %= 10;
            string result = "";
            
            for (int i = 0; i < 10; i++)
            {
                // Code letters are at most 'K' and the shift at most 9, so each stays within 'A'
                // to 'T' and passes the checker's A-Z test.
                result += ((char)(cpucode[i] + ct));
                result += ((char)(18 + date[i]));
            }

            return result;
        }


        /// <summary>
        /// Same layout as getcodestr_new, but date digits are offset by 17 ('0' becomes 'A'), so
        /// only checkcodestr reads these codes.
        /// </summary>
        public static string getcodestr(string cpucode, DateTime lastdate)
        {
            cpucode = mademark(cpucode);
            string date = lastdate.ToString("yyyyMMdd");
            int ct = 0;
            foreach (char c in date)
            {
                ct += Convert.ToInt32(c.ToString());
            }
            ct %= 100;
            if (ct < 10)
            {
                date += "0";
                date += ct.ToString();
            }
            else
                date += ct.ToString();
            ct %= 10;
            string result = "";
            for (int i = 0; i < 10; i++)
            {
                result += ((char)(cpucode[i] + ct));
                result += ((char)(17+date[i]));
            }

            return result;
        }
        /// <summary>
        /// 获取姓氏公式
        /// </summary>
        /// <param name="cpucode"></param>
        /// <param name="sur"></param>
        /// <returns></returns>
        public static string getnamecodestr(string cpucode,string sur)
        {
            cpucode = mademark(cpucode);
            surnamelist_usecode surnamepos = new surnamelist_usecode();
            string result="";
            // An unknown surname (getpos gives -1) yields an empty string instead of a code.
            int pos = surnamepos.getpos(sur);
            if (pos == -1)
                return result;
            // The payload is the position as five digits followed by their digit sum as five
            // digits; position 123 gives "0012300006" and shifts the code letters by 6.
            result = string.Format( "{0:00000}" , pos);
            int ct = 0;
            foreach (char c in result)
            {
                ct += Convert.ToInt32(c.ToString());
            }
            result += string.Format("{0:00000}", ct);
            ct %= 10;
            string finalstr = "";

            for (int i = 0; i < 10; i++)
            {
                finalstr += ((char)(cpucode[i] + ct));
                finalstr += ((char)(17 + result[i]));
            }
            return finalstr;
        }
        /// <summary>
        /// 新的code验证算法
        /// </summary>
        /// <param name="code"></param>
        /// <param name="cpucode"></param>
        /// <param name="nowdate"></param>
        /// <param name="usedaynum"></param>
        /// <returns></returns>
        public static int checkcodestr_new(string code, string cpucode, DateTime nowdate, ref int usedaynum)
        {
            //设置已用天数.
            cpucode = mademark(cpucode);
            // Returns 1 for a malformed or foreign code, 2 for one whose date has passed, and 0
            // otherwise; usedaynum is written only when 0 is returned.
            int result = 0;
            try
            {
                if (code == null || code.Length != 20)
                {
                    return 1;
                }
                foreach (char ct in code)
                {
                    if (ct >= 'A' && ct <= 'Z')
                    {

                    }
                    else
                        return 1;
                }
                string checkcode = "";
                string date = "";
                for (int i = 0; i < 10; i++)
                {
                    checkcode += code[i * 2];
                    // Odd letters minus 'B' give back the date digits.
                    date += (char)(code[i * 2 + 1] - 'B' + '0');
                }
                // The last two digits must equal the sum of the first eight; a letter that decodes
                // to a non-digit makes Convert throw, which also returns 1.
                int ct1 = Convert.ToInt32(date.Substring(8, 2));
                for (int i = 0; i < 8; i++)
                {
                    ct1 -= Convert.ToInt32(date[i].ToString());
                }
                if (ct1 != 0)
                {
                    return 1;
                }
                ct1 =Convert.ToInt32(date.Substring(8, 2));
                ct1 %= 10;
                string cpucodenow = "";
                foreach (char c in checkcode)
                {
                    // Removes the shift so the letters can be compared with this machine's marked
                    // code; a code made for another fingerprint fails here.
                    cpucodenow += (char)(c - ct1);
                }

                if (cpucode != cpucodenow)
                    return 1;
                // An impossible date such as month 13 throws and returns 1; nowdate is cut to its
                // day so time of day is ignored.
                DateTime lastdate = Convert.ToDateTime(string.Format("{0}-{1}-{2}", date.Substring(0, 4), date.Substring(4, 2), date.Substring(6, 2)));
                nowdate = Convert.ToDateTime(nowdate.ToString("yyyy-MM-dd"));
                if (lastdate < nowdate)
                {
                    return 2;
                }
                // Whole days until expiry; a code expiring today gives 0 and is still valid.
                usedaynum = (int)((lastdate - nowdate).TotalDays);
            }
            catch { 
                return 1;
            }
            return result;
        }
        /// <summary>
        /// 第二版的
        /// </summary>
        /// <param name="code"></param>
        /// <param name="cpucode"></param>
        /// <param name="nowdate"></param>
        /// <param name="usedaynum"></param>
        /// <returns></returns>
        public static int checkcodestr(string code, string cpucode, DateTime nowdate, ref int usedaynum)
        {
            //设置已用天数.
            cpucode = mademark(cpucode);      
            // Same checks and results as checkcodestr_new, for getcodestr codes: date digits are
            // recovered by subtracting 'A' instead of 'B'.
            int result = 0;
            try
            {
                if (code == null || code.Length != 20)
                {
                    return 1;
                }
                foreach (char ct in code)
                {
                    if (ct >= 'A' && ct <= 'Z')
                    {

                    }
                    else
                        return 1;
                }
                string checkcode = "";
                string date = "";
                for (int i = 0; i < 10; i++)
                {
                    checkcode += code[i * 2];
                    date += (char)(code[i * 2 + 1] - 'A' + '0');
                }
                int ct1 = Convert.ToInt32(date.Substring(8, 2));
                for (int i = 0; i < 8; i++)
                {
                    ct1 -= Convert.ToInt32(date[i].ToString());
                }
                if (ct1 != 0)
                {
                    return 1;
                }
                ct1 = Convert.ToInt32(date.Substring(8, 2)); 
                ct1 %= 10;
                string cpucodenow = "";
                foreach (char c in checkcode)
                {
                    cpucodenow += (char)(c - ct1);
                }

                if (cpucode != cpucodenow)
                    return 1;
                DateTime lastdate = Convert.ToDateTime(string.Format("{0}-{1}-{2}", date.Substring(0, 4), date.Substring(4, 2), date.Substring(6, 2)));
                nowdate = Convert.ToDateTime(nowdate.ToString("yyyy-MM-dd"));
                if (lastdate < nowdate)
                {
                    return 2;
                }
                usedaynum = (int)((lastdate - nowdate).TotalDays);
            }
            catch
            {
                return 1;
            }
            return result;
        }
        /// <summary>
        /// 检查姓氏关键词..
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static int checknamekeyword(string code, string cpucode)
        {
            // Returns the surname position encoded by getnamecodestr, or -1 for a malformed,
            // mis-summed or foreign code.
            cpucode = mademark(cpucode);
            int result = -1;
            try
            {
                if (code == null || code.Length != 20)
                {
                    return result;
                }
                foreach (char ct in code)
                {
                    if (ct >= 'A' && ct <= 'Z')
                    {

                    }
                    else
                        return result;
                }
                string checkcode = "";
                string date = "";
                for (int i = 0; i < 10; i++)
                {
                    checkcode += code[i * 2];
                    date += (char)(code[i * 2 + 1] - 'A' + '0');
                }
                // The last five digits must equal the sum of the first five, which are the
                // returned position.
                int ct1 = Convert.ToInt32(date.Substring(5, 5));
                for (int i = 0; i < 5; i++)
                {
                    ct1 -= Convert.ToInt32(date[i].ToString());
                }
                if (ct1 != 0)
                {
                    return result;
                }
                ct1 = Convert.ToInt32(date.Substring(5,5));
                ct1 %= 10;
                string cpucodenow = "";
                foreach (char c in checkcode)
                {
                    cpucodenow += (char)(c - ct1);
                }

                if (cpucode != cpucodenow)
                    return result;


                return Convert.ToInt32(date.Substring(0, 5));
            }
            catch
            {
                return result;
            }
        }
        #endregion
        /// <summary>
        /// Field order follows the Win32 memory status record; sizes are in bytes and dwMemoryLoad
        /// is a percentage.
        /// </summary>
        public struct MEMORY_INFO 
        { 
            public uint dwLength;  
            public uint dwMemoryLoad; 
            public uint dwTotalPhys; 
            public uint dwAvailPhys;  
            public uint dwTotalPageFile; 
            public uint dwAvailPageFile; 
            public uint dwTotalVirtual; 
            public uint dwAvailVirtual; 
        }
        /// <summary>
        /// canuse gets free physical memory in MB and total is estimated as free*100/(100-load);
        /// 2048 MB free at 75% load gives 8192. Returns false only if the query throws.
        /// </summary>
        public static bool memorywarnning(ref uint canuse, ref uint total)
        {
            try{
            MEMORY_INFO memory;
            memory = new MEMORY_INFO();
            GlobalMemoryStatus(ref memory);
                canuse = (uint)(Convert.ToInt64(memory.dwAvailPhys.ToString()) / 1024 / 1024);
                uint ln = 100-memory.dwMemoryLoad;
                // A load of 100 would divide by zero, so the divisor is held at 1.
                if (ln == 0)
                    ln = 1;
                total = (uint)((canuse * 100) / ln);
                return true;
            }
            catch
            {
            }
            return false;
        }
    }
}
