/*
 * Reads big-endian binary values and length-prefixed modified UTF-8 strings from a stream, in the
 * layout Java's DataOutputStream writes. Integer reads fill a shared eight-byte scratch buffer and
 * build the value most significant byte first. Single bytes and booleans go straight to a
 * BinaryReader wrapping the same stream. ReadUTF reads a two-byte length, then that many bytes,
 * and decodes one-, two- and three-byte sequences into chars. Every read advances the one
 * underlying stream, so values must be read in the order they were written.
 */
using System;
using System.IO;

namespace com.alremex.meat.java
{
    public class DataInputStream 
    {
        Stream stream;
        BinaryReader reader;
        /// <summary>
        /// Scratch space shared by ReadInt, ReadLong and ReadShort; eight bytes is enough for the
        /// widest value, a long.
        /// </summary>
        byte[] buffer = new byte[8];

        // the following are used by UTF
        byte[] bytearr = new byte[80];
        char[] chararr = new char[80];

        public DataInputStream(Stream stream)
        { 
            this.stream = stream;
            reader = new BinaryReader(stream);
        }

        public int ReadInt()
        {
            reader.Read(buffer, 0, 4);
            // Byte 0 is the most significant, so bytes 00 00 01 02 give 0x0102 = 258.
            return ((buffer[3] << 0) |
                    (buffer[2] << 8) |
                    (buffer[1] << 16) |
                    (buffer[0] << 24));
        }

        public long ReadLong()
        {
            reader.Read(buffer, 0, 8);
            long high = ((buffer[3] << 0) |
                         (buffer[2] << 8) |
                         (buffer[1] << 16) |
                         (buffer[0] << 24));
            // The cast to uint keeps the low word from sign-extending. Without it, a low word such
            // as FF FF FF FF would fill the upper 32 bits with ones and wipe out the high word in
            // the OR below.
            long low = (uint)((buffer[7] << 0) |
                              (buffer[6] << 8) |
                              (buffer[5] << 16) |
                              (buffer[4] << 24));
            // Bytes 00 00 00 01 00 00 00 02 give high 1 and low 2, so the result is 0x100000002.
            return (high << 32) | low;
        }

        public
        int ReadByte()
        {
            return reader.ReadByte();
        }

        public
        short ReadShort()
        {
            reader.Read(buffer, 0, 2);
            return (short)((buffer[1] << 0) |
                           (buffer[0] << 8));
        }

        public bool ReadBoolean()
        {
            return reader.ReadBoolean();
        }

        public
        void Skip(int b)
        {
            // Moves Position directly instead of reading, so the stream has to support seeking.
            stream.Position += b;
        }

        public
        string ReadUTF()
        {
            return ReadJavaUTF();
        }

        public void Close()
        {
            stream.Close();
        }

        /// <summary>
        /// The code for this method is from a web page:
        /// http://stackoverflow.com/questions/5504954/reverse-modified-utf-8-with-net-c
        /// </summary>
        /// <returns></returns>
        private string ReadJavaUTF()
        {
            // The mask treats the length prefix as unsigned, so a prefix of FF FF means 65535
            // bytes rather than -1.
            int utflen = ReadShort() & 0xFFFF;

            bytearr = new byte[utflen];
            // Each encoded char takes at least one byte, so utflen chars is always enough room.
            chararr = new char[utflen];

            int c, char2, char3;
            int count = 0;
            int chararre_count = 0;
            stream.Read(bytearr, 0, bytearr.Length);


            // The fast path copies plain ASCII bytes until the first byte above 127, and the
            // general loop below carries on from that same index.
            while (count < utflen)
            {
                c = (int)bytearr[count] & 0xff;
                if (c > 127)
                {
                    break;
                }
                count++;
                chararr[chararre_count++] = (char)c;
            }

            while (count < utflen)
            {
                c = (int)bytearr[count] & 0xff;
                // The top four bits of the lead byte choose the sequence length. Values 8 to 11
                // are continuation bytes with no lead and 15 would start a four-byte sequence, so
                // both fall to default and throw.
                switch (c >> 4)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                        /* 0xxxxxxx*/
                        count++;
                        chararr[chararre_count++] = (char)c;
                        break;
                    case 12:
                    case 13:
                        /* 110x xxxx   10xx xxxx*/
                        count += 2;
                        if (count > utflen)
                            throw new Exception(
                                "malformed input: partial character at end");
                        char2 = (int)bytearr[count - 1];
                        if ((char2 & 0xC0) != 0x80)
                            throw new Exception(
                                "malformed input around byte " + count);
                        // For example, C3 A9 gives (0x03 << 6) | 0x29 = 0xE9.
                        chararr[chararre_count++] = (char)(((c & 0x1F) << 6) |
                                                                    (char2 & 0x3F));
                        break;
                    case 14:
                        /* 1110 xxxx  10xx xxxx  10xx xxxx */
                        count += 3;
                        if (count > utflen)
                            throw new Exception(
                                "malformed input: partial character at end");
                        char2 = (int)bytearr[count - 2];
                        char3 = (int)bytearr[count - 1];
                        if (((char2 & 0xC0) != 0x80) || ((char3 & 0xC0) != 0x80))
                            throw new Exception(
                                "malformed input around byte " + (count - 1));
                        chararr[chararre_count++] = (char)(((c & 0x0F) << 12) |
                                                                    ((char2 & 0x3F) << 6) |
                                                                    ((char3 & 0x3F) << 0));
                        break;
                    default:
                        throw new Exception(
                            "malformed input around byte " + count);
                }
            }
            // Only the filled part of chararr becomes the string, since multi-byte sequences leave
            // fewer chars than utflen.
            return new String(chararr, 0, chararre_count);
        }
    } //end of class
} //end of namespace
