/*
 * Serializes named byte fields into a flat record format, and wraps byte payloads in a
 * length-and-check header for files or in-memory packets. An instance collects (sign, content)
 * records through addsingle or initfrombyte. makebyte flattens them, and find looks them up by
 * sign, so nested objects can store each other's bytes as record content. The static methods keep
 * no state. Save and pack methods put the total length and the first four bytes of the payload's
 * SHA-256 hash in front of the payload; the _Compress pair adds a style word that selects gzip or
 * a one-byte check. Load and unpack methods return null when the length or check doesn't match.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using dalridor;

namespace dalridor
{
    public class belnelix_classsave_function
    {
        /// <summary>
        /// Records are kept in insertion order. makebyte writes them in this order and initfrombyte
        /// rebuilds them in file order, so duplicate signs are allowed and are told apart by
        /// position.
        /// </summary>
        public List<savesingle> savelist;
        public belnelix_classsave_function()
        {
            savelist = new List<savesingle>();
        }
        public void addsingle(string s, byte[] c)
        {
            savesingle a = new savesingle(s, c);
            savelist.Add(a);
        }
        /// <summary>
        /// Scans linearly from index ben and returns the first record whose sign compares equal to
        /// s, or -1. Callers that store repeated signs walk them by calling again with the last hit
        /// plus one. A ben at or beyond Count returns -1.
        /// </summary>
        public int find(string s, int ben)
        {
            int ret = -1;
            for (int i = ben; i < savelist.Count; i++)
            {
                // CompareTo is a culture-sensitive comparison. Signs rebuilt by initfrombyte hold
                // the whole decoded 32-byte field, padding included.
                if (savelist[i].sign.CompareTo(s) == 0)
                {
                    ret = i;
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// Writes each record as a 4-byte length, a 32-byte sign field and the content bytes; the
        /// length counts the whole record, header included. Example: sign "level" with a 4-byte int
        /// content gives a 40-byte record whose first four bytes hold 40 in BitConverter's byte
        /// order.
        /// </summary>
        public byte[] makebyte()
        {
            // The first pass sizes the output exactly, so the second pass can copy into one array.
            // A null content adds only the 36-byte header.
            int len = 0;
            for (int i = 0; i < savelist.Count; i++)
            {
                len += 36;
                if (savelist[i].con != null)
                    len += savelist[i].con.Length;
            }
            byte[] ret = new byte[len];
            Array.Clear(ret, 0, len);
            int lenfinger = 0;
            for (int i = 0; i < savelist.Count; i++)
            {
                int len1;
                if (savelist[i].con != null)
                    len1 = 36 + savelist[i].con.Length;
                else
                    len1 = 36;
                Array.Copy(BitConverter.GetBytes(len1), 0, ret, lenfinger, 4);
                lenfinger += 4;
                // The sign is encoded with code page 936 and cut to 32 bytes. A shorter sign
                // leaves the rest of its field zero, because a new array starts zeroed.
                byte[] b = System.Text.Encoding.GetEncoding(936).GetBytes(savelist[i].sign);
                if (b.Length <= 32)
                    Array.Copy(b, 0, ret, lenfinger, b.Length);
                else
                    Array.Copy(b, 0, ret, lenfinger, 32);
                lenfinger += 32;
                if (savelist[i].con != null)
                {
                    Array.Copy(savelist[i].con, 0, ret, lenfinger, savelist[i].con.Length);
                    lenfinger += savelist[i].con.Length;
                }

            }
            return ret;
        }
        /// <summary>
        /// Rebuilds savelist from makebyte output, replacing any existing records. Each loop reads
        /// the record length, takes the next 32 bytes as the sign and the remaining len-36 bytes as
        /// content, then jumps ahead by len. It stops quietly on a trailing fragment under 36 bytes
        /// or a length field under 36, keeping the records read so far. A length larger than the
        /// bytes left makes Array.Copy throw.
        /// </summary>
        public void initfrombyte(byte[] con)
        {
            savelist.Clear();
            int finger = 0;
            while ((con.Length - finger) >= 36)
            {
                int len = BitConverter.ToInt32(con, finger);
                if (len < 36)
                {
                    return;
                }

                string sign = System.Text.Encoding.GetEncoding(936).GetString(con, finger + 4, 32);
                // A record of exactly 36 bytes yields an empty, non-null content array, so a null
                // content saved by makebyte comes back empty.
                byte[] content = new byte[len - 36];
                Array.Copy(con, finger + 36, content, 0, len - 36);
                addsingle(sign, content);
                finger += len;
            }
        }
        /// <summary>
        /// Writes con behind an 8-byte header: the total length (8 plus the payload) and the first
        /// 4 bytes of the payload's SHA-256 hash. Example: a 100-byte payload is stored as 108
        /// bytes, with 108 in the first four. loadtofile reads this layout back.
        /// </summary>
        public static bool savetofile(string filename, byte[] con)
        {
            SHA256Managed h = new SHA256Managed();
            h.TransformFinalBlock(con, 0, con.Length);
            if (h.HashSize < 4)
                return false;
            int len1 = 8 + con.Length;
            byte[] sendpacket = new byte[len1];
            Array.Copy(BitConverter.GetBytes(len1), sendpacket, 4);
            Array.Copy(h.Hash, 0, sendpacket, 4, 4);
            Array.Copy(con, 0, sendpacket, 8, con.Length);
            bool ret = belnelix_file_operate.savefile(filename, sendpacket);
            sendpacket = null;
            return ret;
        }
        /// <summary>
        /// Uses the same 8-byte layout as savetofile, but also hands the file operation a second
        /// name, filename plus "_t". loadtofileB falls back to that name when reading filename
        /// gives null.
        /// </summary>
        public static bool savetofileB(string filename, byte[] con)
        {
            SHA256Managed h = new SHA256Managed();
            h.TransformFinalBlock(con, 0, con.Length);
            if (h.HashSize < 4)
                return false;
            int len1 = 8 + con.Length;
            byte[] sendpacket = new byte[len1];
            Array.Copy(BitConverter.GetBytes(len1), sendpacket, 4);
            Array.Copy(h.Hash, 0, sendpacket, 4, 4);
            Array.Copy(con, 0, sendpacket, 8, con.Length);
            string t1 = filename + "_t";
            bool ret = belnelix_file_operate.savefile(filename, t1, sendpacket);
            sendpacket = null;
            return ret;
        }
        /// <summary>
        /// Returns the payload without its header. Returns null when the file reads as null, is
        /// shorter than 8 bytes, has a length field that differs from the file size, or fails the
        /// 4-byte hash check.
        /// </summary>
        public static byte[] loadtofile(string filename)
        {
            byte[] ret = belnelix_file_operate.readfile(filename);
            if (ret == null || ret.Length < 8)
                return null;
            int len = BitConverter.ToInt32(ret, 0);
            if (len != ret.Length)
                return null;
            SHA256Managed h = new SHA256Managed();
            // TransformFinalBlock returns a copy of the hashed range, so ret1 is exactly the
            // payload after the header and needs no separate copy.
            byte[] ret1 = h.TransformFinalBlock(ret, 8, ret.Length - 8);
            if (!belnelix_byte_function.byteifsame(h.Hash, 0, ret, 4, 4))
            {
                return null;
            }
            else
            {
                return ret1;
            }
        }
        /// <summary>
        /// Reads the layout written by savetofileB. If filename reads as null, it tries filename
        /// plus "_t" and, when that is found, renames it to filename before checking it. Any
        /// exception ends in null, including data too short for the header or a failing rename.
        /// </summary>
        public static byte[] loadtofileB(string filename)
        {
            try
            {
                byte[] ret = belnelix_file_operate.readfile(filename);
                if (ret == null)
                {
                    string t1 = filename + "_t";
                    ret = belnelix_file_operate.readfile(t1);
                    if (ret == null)
                    {
                        return ret;
                    }
                    else
                    {
                        System.IO.File.Move(t1, filename);
                    }
                }
                int len = BitConverter.ToInt32(ret, 0);
                if (len != ret.Length)
                    return null;
                SHA256Managed h = new SHA256Managed();
                byte[] ret1 = h.TransformFinalBlock(ret, 8, ret.Length - 8);
                if (belnelix_byte_function.byteifsame(h.Hash, 0, ret, 4, 4))
                {
                    return ret1;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Builds the same length-and-hash header as savetofile, but in memory; untiepacket
        /// reverses it. Returns null if hashing or copying throws, for example on a null array.
        /// </summary>
        public static byte[] madetosendpacket(byte[] con)
        {
            try
            {
                SHA256Managed h = new SHA256Managed();
                h.TransformFinalBlock(con, 0, con.Length);
                if (h.HashSize < 4)
                    return null;
                int len1 = 8 + con.Length;
                byte[] sendpacket = new byte[len1];
                Array.Copy(BitConverter.GetBytes(len1), sendpacket, 4);
                Array.Copy(h.Hash, 0, sendpacket, 4, 4);
                Array.Copy(con, 0, sendpacket, 8, con.Length);
                return sendpacket;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Checks a packet from madetosendpacket and returns a copy of its payload. Returns null
        /// when the length field doesn't equal the array length, the hash prefix differs, or the
        /// array is too short to read the header.
        /// </summary>
        public static byte[] untiepacket(byte[] con)
        {
            try
            {
                int len = BitConverter.ToInt32(con, 0);
                if (len != con.Length)
                    return null;
                SHA256Managed h = new SHA256Managed();
                byte[] ret1 = h.TransformFinalBlock(con, 8, con.Length - 8);
                if (belnelix_byte_function.byteifsame(h.Hash, 0, con, 4, 4))
                {
                    return ret1;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        //Compress a block of data using the gzip algorithm 
        public static byte[] Compress(byte[] data)
        {
            // leaveOpen is true so the memory stream outlives Close on the gzip stream. Close must
            // come before ToArray because it writes the final compressed block.
            MemoryStream ms = new MemoryStream();
            // Use the newly created memory stream for the compressed data.
            GZipStream compressedzipStream = new GZipStream(ms, CompressionMode.Compress, true);

            compressedzipStream.Write(data, 0, data.Length);
            compressedzipStream.Close();
            return ms.ToArray();
        }


        //DeCompress a block of data using the gzip algorithm 
        public static byte[] DeCompress(byte[] data, int index, int len)
        {
            // Inflates len bytes starting at index, reading in 4096-byte chunks until Read returns
            // 0 and collecting the output in ms. Data that is not valid gzip throws.
            MemoryStream ms = new MemoryStream();
            MemoryStream ms1 = new MemoryStream(data, index, len);
            GZipStream zOut = new GZipStream(ms1, CompressionMode.Decompress);
            //copy to a output buffer
            byte[] outbuffer = new byte[4096];
            int l;
            while ((l = zOut.Read(outbuffer, 0, outbuffer.Length)) != 0)
            {
                ms.Write(outbuffer, 0, l);
            }
            zOut.Close();
            ms1.Close();
            return ms.ToArray();
        }
        //压缩并保存
        public static bool savefile_Compress(string filename, byte[] sourcecon, int savestyle)
        {
            // Bit 1 of savestyle gzips the payload. Bit 2 replaces the SHA-256 prefix with a
            // one-byte check that holds the payload's last byte. The file layout is the length (12
            // plus the payload), savestyle, the 4 check bytes, then the payload. Because the
            // loader reads the style back from the file, any style round-trips; style 3, for
            // example, compresses and stores only the last compressed byte as the check.
            byte[] content = sourcecon;
            if ((savestyle & 1) > 0)
                content = Compress(sourcecon);
            byte[] b1 = new byte[4];
            if ((savestyle & 2) > 0)
            {
                // An empty payload leaves all four check bytes zero. The loader then compares byte
                // 8 with byte 11, both zero, so the check passes.
                if (content.Length > 0)
                    b1[0] = content[content.Length - 1];
            }
            else
            {
                SHA256Managed h = new SHA256Managed();
                h.TransformFinalBlock(content, 0, content.Length);
                if (h.HashSize < 4)
                    return false;
                Array.Copy(h.Hash, 0, b1, 0, 4);
            }

            int len1 = 12 + content.Length;
            byte[] sendpacket = new byte[len1];
            Array.Copy(BitConverter.GetBytes(len1), sendpacket, 4);
            Array.Copy(BitConverter.GetBytes(savestyle), 0, sendpacket, 4, 4);
            Array.Copy(b1, 0, sendpacket, 8, 4);
            Array.Copy(content, 0, sendpacket, 12, content.Length);
            string t1 = filename + "_t";
            return belnelix_file_operate.savefile(filename, t1, sendpacket);
        }
        /// <summary>
        /// Reverses savefile_Compress. When filename reads as null, it tries filename plus "_t" and
        /// renames that file to filename. With bit 2 set it compares the stored check byte with the
        /// last payload byte; otherwise it hashes the bytes after the 12-byte header. Returns the
        /// payload, decompressed when bit 1 is set, or null on any mismatch or exception.
        /// </summary>
        public static byte[] loadtofile_Compress(string filename)
        {
            try
            {
                byte[] ret = belnelix_file_operate.readfile(filename);
                if (ret == null)
                {
                    string t1 = filename + "_t";
                    ret = belnelix_file_operate.readfile(t1);
                    if (ret == null)
                    {
                        return ret;
                    }
                    else
                    {
                        System.IO.File.Move(t1, filename);
                    }
                }
                int len = BitConverter.ToInt32(ret, 0);
                if (len != ret.Length)
                    return null;
                int style = BitConverter.ToInt32(ret, 4);
                bool sign = false;
                if ((style & 2) > 0)
                {
                    // Byte 8 is the first check byte, which savefile_Compress filled with the
                    // payload's last byte. The last file byte is that same payload byte.
                    if (ret[8] == ret[ret.Length - 1])
                    {
                        sign = true;
                    }
                }
                else
                {
                    SHA256Managed h = new SHA256Managed();
                    h.TransformFinalBlock(ret, 12, ret.Length - 12);
                    sign = belnelix_byte_function.byteifsame(h.Hash, 0, ret, 8, 4);
                }
                if (sign)
                {
                    if ((style & 1) > 0)
                    {
                        return DeCompress(ret, 12, ret.Length - 12);
                    }
                    else
                    {
                        byte[] temp = new byte[ret.Length - 12];
                        Array.Copy(ret, 12, temp, 0, ret.Length - 12);
                        return temp;
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }

        }
    }
}
