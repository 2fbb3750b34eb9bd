/*
 * Reads and writes a binary layout with a 4-byte signature at offset 0, a 4-byte version at offset
 * 4, a 4-byte record count at offset 8, then packed record bytes, each value stored with its least
 * significant byte first. Readers reverse each 4-byte group back to most significant first and
 * compare or convert it as an uppercase hex string. Create3IDR builds every value with
 * MakeByteArray, so the two sides must agree on byte order.
 */
using System;
using System.IO;

namespace TELTEVAN{

    public class ThreeIDR{

        public static bool Valid3IDR(string DatPath){
            // validate 3IDR file
            FileStream myStream = new FileStream(DatPath, FileMode.Open, FileAccess.Read); 
            BinaryReader Reader = new BinaryReader(myStream);
            
            // Files shorter than 4 bytes yield fewer bytes, so the hex string is shorter and the
            // check fails rather than throwing.
            byte[] ToRead = new byte[4];
            ToRead = Reader.ReadBytes(4);

            // The signature is stored as EF BE AD DE, so reversing gives DE AD BE EF, matching the
            // literal below.
            Array.Reverse(ToRead);

            if (getBytesAsHexString(ToRead,false) != "DEADBEEF"){
                Reader.Close();
                myStream.Close();
                return false;
            }

            Reader.Close();
            myStream.Close();
            return true;

        }

        public static long FetchCount(string DatPath){
            
            // An invalid file returns 0, which callers cannot tell apart from a valid file holding
            // no records.
            if (!Valid3IDR(DatPath)) return 0;

            FileStream myStream = new FileStream(DatPath, FileMode.Open, FileAccess.Read);
            BinaryReader Reader = new BinaryReader(myStream);
            
            byte[] ToRead = new byte[4];
            // The count follows the 4-byte signature and the 4-byte version.
            myStream.Position = 8;
            ToRead = Reader.ReadBytes(4);
            Array.Reverse(ToRead);
            Reader.Close();
            myStream.Close();
            
            return TELTEVAN.Math.ToDec(getBytesAsHexString(ToRead,false));

        }

        public static long FetchVersion(string DatPath){
            
            if (!Valid3IDR(DatPath)) return 0;

            FileStream myStream = new FileStream(DatPath, FileMode.Open, FileAccess.Read);
            BinaryReader Reader = new BinaryReader(myStream);
            
            byte[] ToRead = new byte[4];
            myStream.Position = 4;
            ToRead = Reader.ReadBytes(4);
            Array.Reverse(ToRead);
            Reader.Close();
            myStream.Close();
            
            return TELTEVAN.Math.ToDec(getBytesAsHexString(ToRead,false));

        }

        /// <summary>
        /// Each byte becomes two uppercase hex digits, high nibble first; for example 0x3C gives 3
        /// (60 &gt;&gt; 4) then C (60 &amp; 0xF = 12). The spaced form appends a space after every
        /// byte, the last included.
        /// </summary>
        public static string getBytesAsHexString(byte[] byBytes, bool bSpaced)
        {
            char[] cHexTable = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

            int iSize = byBytes.Length * 2;
            if (bSpaced) iSize = byBytes.Length * 3;

            char[] cCharString = new char[iSize];
            
            for (int i = 0; i < byBytes.Length; i++)
            {
                int iNum = (int)byBytes[i];

                if(bSpaced)
                {
                    cCharString[(i * 3)] = cHexTable[iNum >> 4];
                    cCharString[((i * 3) + 1)] = cHexTable[iNum & 0xF];
                    cCharString[((i * 3) + 2)] = ' ';
                }
                else
                {
                    cCharString[i * 2] = cHexTable[iNum >> 4];
                    cCharString[(i * 2) + 1] = cHexTable[iNum & 0xF];
                }

                
            }
            
            return new string(cCharString);
        }

        public static string getBytesAsCharString(byte[] byBytes)
        {

            int iSize = byBytes.Length;

            char[] cCharString = new char[iSize];
            
            for (int i = 0; i < byBytes.Length; i++)
            {
                int iNum = (int)byBytes[i];
                // Each byte value 0 to 255 becomes the char with that same code, with no decoding.
                cCharString[i] = (char)iNum;
            }
            
            return new string(cCharString);
        }
        
        /// <summary>
        /// Hex input is read from the end of the string two digits at a time, so the lowest-order
        /// pair lands in byte 0. Reverse set to true keeps that order, while false flips it back to
        /// string order; for example "1234" gives [34,12] with true and [12,34] with false.
        /// </summary>
        public static byte[] MakeByteArray(string ToConvert, int FillSize, bool Reverse, bool FromChars){

            int CheckSize = ToConvert.Length;

            byte[] BreakMe;
            if (FillSize > 0)
                BreakMe = new byte[FillSize];
            else if (FromChars)
                BreakMe = new byte[CheckSize];
            else
                BreakMe = new byte[CheckSize/2];
            // The ASCII bytes replace the array sized above, so FillSize has no effect here. They
            // are reversed once now and again below unless Reverse is true.
            if (FromChars){
                System.Text.ASCIIEncoding encoding=new System.Text.ASCIIEncoding();
                BreakMe = encoding.GetBytes(ToConvert);
                Array.Reverse(BreakMe);
            } else { 

                for (int i=0; i < BreakMe.Length; i++){
                    // With a fixed size, a lone leading digit is read as one byte and slots past
                    // the string are zero-filled; for example "ABC" with size 4 gives
                    // [BC,0A,00,00].
                    if (FillSize > 0){
                        if (ToConvert.Length == i * 2 + 2)
                            BreakMe[i] = (byte)TELTEVAN.Math.ToDec(ToConvert.Substring(ToConvert.Length-((i*2)+2),2));
                        else if (ToConvert.Length == i * 2 + 1)
                            BreakMe[i] = (byte)TELTEVAN.Math.ToDec(ToConvert.Substring(ToConvert.Length-((i*2)+1),1));
                        else if (ToConvert.Length < i*2+2)
                            BreakMe[i] = (byte)(0);
                        else
                            BreakMe[i] = (byte)TELTEVAN.Math.ToDec(ToConvert.Substring(ToConvert.Length-((i*2)+2),2));
                    }
                    else
                        BreakMe[i] = (byte)TELTEVAN.Math.ToDec(ToConvert.Substring(ToConvert.Length-((i*2)+2),2));
                }
            }
            
            if (Reverse) return BreakMe;
            Array.Reverse(BreakMe);
            return BreakMe;
        }

        public static string Create3IDR(string[] DataArray, string Path){

            // FileMode.Create replaces any existing file at Path.
            FileStream myStream = new FileStream(Path, FileMode.Create, FileAccess.ReadWrite); 
            BinaryWriter Writer = new BinaryWriter(myStream);
            
            byte[] ToWrite = MakeByteArray("DEADBEEF",0,true,false);
            Writer.Write(ToWrite);
            // "2" padded to 4 bytes gives [02,00,00,00], which FetchVersion reads back as
            // 00000002.
            ToWrite = MakeByteArray("2",4,true,false);
            Writer.Write(ToWrite);
            ToWrite = MakeByteArray(TELTEVAN.Math.ToHex("" + DataArray.Length),4,true,false);
            Writer.Write(ToWrite);
            
            for (int i=0; i < DataArray.Length; i++){
                // Each entry needs at least four comma-separated hex fields, each written as
                // length/2 bytes with no separator or length prefix.
                string[] Fields = DataArray[i].Split(',');
                ToWrite = MakeByteArray(Fields[0],0,true,false);    
                Writer.Write(ToWrite);
                ToWrite = MakeByteArray(Fields[1],0,true,false);    
                Writer.Write(ToWrite);
                ToWrite = MakeByteArray(Fields[2],0,true,false);    
                Writer.Write(ToWrite);
                ToWrite = MakeByteArray(Fields[3],0,true,false);    
                Writer.Write(ToWrite);
            }
            
            Writer.Close();
            myStream.Close();

            return Path;

        }

    }

}
