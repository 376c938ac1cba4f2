/*
 * Holds a list of character lattices that is saved to and loaded from a compressed file, each
 * lattice stored as a tagged "list" record. Loading clears the list and then decodes every record
 * it finds.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;


namespace orc_getchars
{
    public class personchangechar
    {
        public List<char_lattice> list = new List<char_lattice>();  //比较用的
        private byte[] madetobyte()
        {
            dalridor.belnelix_classsave_function addlist = new dalridor.belnelix_classsave_function();
            for (int i = 0; i < list.Count; i++)
            {
                addlist.addsingle("list", list[i].madetobyte());
            }
            return addlist.makebyte();
        }
        /// <summary>
        /// Always returns true, even when no record decodes; a lattice that fails init is left out.
        /// One charstore serves as scratch for every decode.
        /// </summary>
        public bool init(byte[] con)
        {
            charstore store = new charstore();

            bool returnvalue = true;

            list.Clear();
            dalridor.belnelix_classsave_function addlist = new dalridor.belnelix_classsave_function();
            addlist.initfrombyte(con);
            int seek_begin = 0;
            int ptr = addlist.find("list", seek_begin); //预找点
            while (ptr >= 0)
            {
                char_lattice get = new char_lattice();
                if (get.init(addlist.savelist[ptr].con, store))
                {
                    list.Add(get);

                }
                seek_begin = ptr + 1;
                ptr = addlist.find("list", seek_begin); //预找点
            }
            return returnvalue;
        }

        public bool loadfromfile_Compress(string filename)
        {
            byte[] temp = dalridor.belnelix_classsave_function.loadtofile_Compress(filename);
            // Forces a garbage collection right after the buffer is read and before it is checked
            // for null.
            GC.Collect();
            if (temp == null)
                return false;
            if (init(temp) == false)
                return false;
            return true;
        }

        /// <summary>
        /// Serializes the list and writes it through the compressed save helper.
        /// </summary>
        public bool savetofile_Compress(string filename)
        {
            return dalridor.belnelix_classsave_function.savefile_Compress(filename, madetobyte(), 1);
        }

    }
}
