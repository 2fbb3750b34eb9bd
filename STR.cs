/*
 * Reads and writes a binary string-table format: 64 header bytes, the marker bytes FD FF at offset
 * 64, a 16-bit little-endian entry count at offset 66, and entries from offset 68. Each entry is a
 * 01 byte, a key text, a 00 byte, a value text and a 00 byte. FetchCount and FetchArray both call
 * ValidSTR before reading. FetchArray joins each key and value with "~!SEP!~", and CreateSTR
 * splits on that same token when writing, so its output can be read back by FetchArray. The byte
 * helpers convert between raw bytes, hex text and one-byte-per-character text.
 */
namespace TELTEVAN
{
   public class STR
   {
      /// <summary>
      /// Returns the Number of Entries in the Binary Indexed STR
      /// </summary>
      /// <param name="DatPath">The Path to the STR File</param>
      /// <returns>Entries Count</returns>
      public static long FetchCount(string DatPath)
      {
         // An invalid file gives 0. A missing file throws, because FileMode.Open requires the file
         // to exist.
         if (!ValidSTR(DatPath)) return 0;
         System.IO.FileStream Fs = new System.IO.FileStream(DatPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
         System.IO.BinaryReader Br = new System.IO.BinaryReader(Fs);
         byte[] Nextb = new byte[2];
         
         Fs.Position = 66;
         Nextb = Br.ReadBytes(2);
         // The count is stored low byte first. Reversing the two bytes makes the hex text read
         // high byte first, so bytes 2C 01 become "012C" before Math.ToDec is applied.
         System.Array.Reverse(Nextb);
         
         Br.Close();
         Fs.Close();
         
         return Math.ToDec(getBytesAsHexString(Nextb, false));
      }// FetchCount()
      
      /// <summary>
      /// Check to see if the STR File is valid
      /// </summary>
      /// <param name="DatPath">The Path to the STR File</param>
      /// <returns>Valid?</returns>
      public static bool ValidSTR(string DatPath)
      {
         System.IO.FileStream Fs = new System.IO.FileStream(DatPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
         System.IO.BinaryReader Br = new System.IO.BinaryReader(Fs);
         
         // The marker sits right after the 64 header bytes that CreateSTR writes as zeros.
         Br.BaseStream.Position = 64;
         
         byte[] Challengeb = new byte[2];
         
         Challengeb = Br.ReadBytes(2);
         // The bytes must be FD then FF in that order. A file shorter than 66 bytes yields fewer
         // hex digits and fails this test.
         if (getBytesAsHexString(Challengeb, false) != "FDFF")
         {
            Br.Close();
            Fs.Close();
         
            return false;
         } // if ()
         Br.Close();
         Fs.Close();
         return true;
      }// ValidSTR()
      
      /// <summary>
      /// Converts Selected STR File into an Array of strings
      /// </summary>
      /// <param name="DatPath">The Full Path to the STR File</param>
      /// <returns>String Array of Data</returns>
      public static string[] FetchArray(string DatPath)
      {
         // A single "Error" element stands in for the result, so callers cannot tell it apart from
         // a one-entry table by its length alone.
         if (!ValidSTR(DatPath))
         {
            string[] Er = new string[1];
            Er[0] = "Error";
            return Er;
         } // if ()
         
         string[] StringArray = new string[FetchCount(DatPath)];
         long EntryCount = FetchCount(DatPath);
         System.IO.FileStream Fs = new System.IO.FileStream(DatPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
         System.IO.BinaryReader Br = new System.IO.BinaryReader(Fs);
         byte[] Nextb;
         string Entry = "";
         string Beyonder = "";
         string tTest = "";
         long Counter = 0;
         // Entries start just past the two count bytes.
         Fs.Position = 68;
         while (true)
         {
            if (Counter == EntryCount) break;
            
            Entry = ""; Beyonder = "";
            
            Nextb = Br.ReadBytes(1);
            // If the file ends before an entry begins, the loop stops without storing anything for
            // that slot.
            if (Nextb.Length == 0) break;
            tTest = getBytesAsHexString(Nextb, false);
            // The 01 byte opens an entry. Key bytes follow until a 00 byte, and then value bytes
            // follow until the next 00 byte.
            if (tTest == "01")
            {
               while (true)
               {
                  Nextb = Br.ReadBytes(1);
                  // If the file ends inside an entry, the partial key and value are still stored.
                  // The next pass then reads nothing and stops.
                  if (Nextb.Length == 0) break;
                  tTest = getBytesAsHexString(Nextb, false);
                  if (tTest == "00")
                  {
                     while (true)
                     {
                        Nextb = Br.ReadBytes(1);
                        if (Nextb.Length == 0) break;
                        tTest = getBytesAsHexString(Nextb, false);
                        if (tTest == "00") break;
                        else
                        {
                           Beyonder += getBytesAsCharString(Nextb);
                        } // else
                     }// while loop 3
                     break;
                  } // if == "00"
                  else
                  {
                     Entry += getBytesAsCharString(Nextb);
                  }// else != "00"
               } //While Loop 2
            } //If loop
            else
            {
               Entry = "LANGUAGE ERROR";
               Beyonder = "I SUCK";
            }// else not 01
            
            StringArray[Counter] = Entry + "~!SEP!~" + Beyonder;
            
            Counter++;
         }// While loop 1
         Br.Close();
         Fs.Close();
         
         // If the file ran out early, the array shrinks to the entries actually read, so trailing
         // slots are never left null.
         if (Counter < EntryCount) System.Array.Resize(ref StringArray, (int)Counter);
         
         return StringArray;
      }// FetchArray()
      
      /// <summary>
      /// Takes the selected Array and creates a new STR File
      /// </summary>
      /// <param name="DataArray">String Array of Data</param>
      /// <param name="DatPath">Full Target Path</param>
      /// <returns>Target Path</returns>
      public static string CreateSTR(string[] DataArray, string DatPath)
      {
         // Create STR
         long EntryCount = DataArray.Length;
         System.IO.FileStream Fs = new System.IO.FileStream(DatPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
         System.IO.BinaryWriter Bw = new System.IO.BinaryWriter (Fs);
         byte[] Nextb;
         string tSTR;
         
         long Counter = 0;
         
         // This writes 128 hex zeros, which makes 64 zero bytes and fills the header that ValidSTR
         // skips.
         Nextb = MakeByteArray("00000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000", 0, false, false);
         Bw.Write (Nextb);
         Nextb = MakeByteArray("FDFF", 0, false, false);
         Bw.Write (Nextb);
         // The count goes through MakeByteArray with FillSize 2 and Reverse true, which gives two
         // bytes, low byte first. Counts needing more than four hex digits keep only their lowest
         // four.
         Nextb = MakeByteArray(Math.ToHex(EntryCount.ToString()), 2, true, false);
         Bw.Write (Nextb);
         
         while (true)
         {
            if (Counter == EntryCount) break;
            Nextb = MakeByteArray("01", 0, false, false);
            Bw.Write(Nextb);
            
            // This keeps the text before the first separator. Every element must contain
            // "~!SEP!~": otherwise IndexOf returns -1 and Remove throws.
            tSTR = DataArray[Counter].Remove(DataArray[Counter].IndexOf("~!SEP!~"), DataArray[Counter].Length - DataArray[Counter].IndexOf("~!SEP!~"));
            // FromChars encodes the key as ASCII, one byte per character. Non-ASCII characters
            // become '?', and a key containing a 00 byte would end early when read back.
            Nextb = MakeByteArray(tSTR, 0, false, true);
            Bw.Write(Nextb);
            
            Nextb = MakeByteArray("00", 0, false, false);
            Bw.Write(Nextb);
            
            // The 7 skipped characters are the length of the separator itself.
            tSTR = DataArray[Counter].Remove(0, DataArray[Counter].IndexOf("~!SEP!~") + 7);
            Nextb = MakeByteArray(tSTR, 0, false, true);
            Bw.Write(Nextb);
            
            Nextb = MakeByteArray("00", 0, false, false);
            Bw.Write(Nextb);
            
            Counter++;
         }// while loop
         
         Bw.Close();
         Fs.Close();
         return DatPath;
      }// CreateSTR()
      
      public static string getBytesAsHexString( byte[] byBytes, bool bSpaced )
      {
         char[] mpHex = new char[16] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

         // Each byte takes two characters, or three when spaced, with a trailing space after each
         // pair.
         int iSize = byBytes.Length * 2;
         if (bSpaced) iSize = byBytes.Length * 3;

         char[] zpHex = new char[iSize];

         for (int i = 0; i < byBytes.Length; i++)
         {
           int ibData = byBytes[i];

           if (bSpaced)
           {
             // The high nibble picks the first digit and the low nibble the second, so 0xFD gives
             // "FD".
             zpHex[(i * 3)+0] = mpHex[ibData >> 4];
             zpHex[(i * 3)+1] = mpHex[ibData & 0x0f];
             zpHex[(i * 3)+2] = ' ';
           }// if ()
           else
           {
             zpHex[(i * 2)+0] = mpHex[ibData >> 4];
             zpHex[(i * 2)+1] = mpHex[ibData & 0x0f];
           }// else
         }// for

         return new string(zpHex);
      }// getBytesAsHexString()
      
      public static string getBytesAsCharString(byte[] byBytes)
      {
         int iSize = byBytes.Length;

         char[] zpCh = new char[iSize];;

         for (int i = 0; i < byBytes.Length; i++)
         {
           int ibData = byBytes[i];

           // Each byte becomes the character with the same code, so 0x41 gives 'A' and bytes 80 to
           // FF map straight to U+0080 to U+00FF.
           zpCh[i] = (char)ibData;
         }// for
         
         return new string(zpCh);
      }// getBytesAsCharString()
      
      public static byte[] MakeByteArray(string ToConvert, int FillSize, bool Reverse, bool FromChars)
      {
         int CharCount;
         CharCount = ToConvert.Length;
         byte[] bArr;
         // Without FillSize, hex text gives one byte per two digits, so an odd-length string drops
         // its leading digit.
         if (FillSize > 0) bArr = new byte[FillSize];
         else if (FromChars) bArr = new byte[CharCount];
         else bArr = new byte[CharCount/2];

         for (int i = 0; i < bArr.Length; i++)
         {
            if (FromChars)
            {
               System.Text.ASCIIEncoding Cvrt = new System.Text.ASCIIEncoding();
               bArr = Cvrt.GetBytes(ToConvert);
               // Each pass re-encodes the whole string and reverses it. The final reversal when
               // Reverse is false then restores the characters to their written order.
               System.Array.Reverse(bArr);
            } // if ()
            else if (FillSize > 0)
            {
               // Digits are taken two at a time from the right end. With hex "12C" and FillSize 2,
               // pass 0 takes "2C" and pass 1 takes the lone "1", giving 2C 01. Missing positions
               // are filled with 00.
               if (ToConvert.Length == (i*2) + 2) bArr[i] = (byte)Math.ToDec(ToConvert.Substring(ToConvert.Length - ((i*2) + 2),2));
               else if (ToConvert.Length == (i*2) + 1) bArr[i] = (byte)Math.ToDec(ToConvert.Substring(ToConvert.Length - ((i*2) + 1),1));
               else if (ToConvert.Length < (i*2) + 2) bArr[i] = 0x00;
               else bArr[i] = (byte)Math.ToDec(ToConvert.Substring(ToConvert.Length - ((i*2) + 2),2)); 
            }// else if()
            else bArr[i] = (byte)Math.ToDec(ToConvert.Substring(ToConvert.Length - ((i*2) + 2),2)); 
         }// for

         // Reverse true returns the low-byte-first order that the loop built. Otherwise the bytes
         // follow the order of the input text.
         if (Reverse) return bArr;
         else
         {
            System.Array.Reverse(bArr);
            return bArr;
         }// else
      }// MakeByteArray()
   }// class
}// namespace
