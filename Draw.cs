/*
 * Reads fields from a binary texture file and converts between bytes, hex strings and character
 * strings. Each Fetch method opens the file, seeks to offset 52, reads a 4-byte length and an
 * optional flag byte, and skips that many bytes to reach a header. It then reads width, height or
 * image data from that header, and closes the file before returning. The helper methods turn byte
 * runs into hex for Math.ToDec, or build byte arrays from hex or ASCII text.
 */
using System;
using System.IO;
using System.Text;

namespace TELTEVAN
{
public class TXTR
{
	public static int FetchWidth(string DatPath)
	{
		FileStream fs = new FileStream(DatPath, FileMode.Open, FileAccess.Read);
		BinaryReader reader = new BinaryReader(fs);
		byte[] bytelen = new byte[4];
		byte chk = 0;
		fs.Position = 52;
		bytelen = reader.ReadBytes(4);
		chk = reader.ReadByte();
		// A flag byte of 1 is consumed; any other value is stepped back over. For example, with a
		// length of 8 and a flag of 1, the width is read at 57 + 8 = 65; with any other flag, at
		// 64.
		if (chk != 1) fs.Position = fs.Position - 1;
		// The length at 52 is converted in file byte order. The width bytes below are reversed
		// first, so the last byte in the file supplies the leading hex digits.
		fs.Position = fs.Position + Math.ToDec(getBytesAsHexString(bytelen,false));
		bytelen = reader.ReadBytes(4);
		Array.Reverse(bytelen);
		reader.Close();
		fs.Close();
		return Math.ToDec(getBytesAsHexString(bytelen,false));
	}
	public static int FetchHeight(string DatPath)
	{
		FileStream fs = new FileStream(DatPath, FileMode.Open, FileAccess.Read);
		BinaryReader reader = new BinaryReader(fs);
		byte[] bytelen = new byte[4];
		byte chk = 0;
		fs.Position = 52;
		bytelen = reader.ReadBytes(4);
		chk = reader.ReadByte();
		if (chk != 1) fs.Position = fs.Position - 1;
		// The height sits 4 bytes after the width.
		fs.Position = fs.Position + Math.ToDec(getBytesAsHexString(bytelen,false)) + 4;
		bytelen = reader.ReadBytes(4);
		Array.Reverse(bytelen);
		reader.Close();
		fs.Close();
		return Math.ToDec(getBytesAsHexString(bytelen,false));
	}
	public static int FetchImageSize(string DatPath)
	{
		FileStream fs = new FileStream(DatPath, FileMode.Open, FileAccess.Read);
		BinaryReader reader = new BinaryReader(fs);
		byte[] bytelen = new byte[4];
		byte chk = 0;
		int IMGSize = 0;
		fs.Position = 52;
		bytelen = reader.ReadBytes(4);
		chk = reader.ReadByte();
		if (chk != 1) fs.Position = fs.Position - 1;
		// This skips 33 header bytes past the width to a marker byte. The image size and data
		// follow only when that marker is 0; otherwise the method returns 0.
		fs.Position = fs.Position + Math.ToDec(getBytesAsHexString(bytelen,false)) + 4 + 4 + 4 + 4 + 2 + 2 + 4 + 4 + 1 + 4;
		bytelen = new byte[1];
		bytelen = reader.ReadBytes(1);
		if (bytelen[0] == 0)
		{
			bytelen = new byte[4];
			bytelen = reader.ReadBytes(4);
			Array.Reverse(bytelen);
			IMGSize = Math.ToDec(getBytesAsHexString(bytelen,false));
		}
		reader.Close();
		fs.Close();
		return IMGSize;
	}
	public static byte[] FetchImage(string DatPath)
	{
		FileStream fs = new FileStream(DatPath, FileMode.Open, FileAccess.Read);
		BinaryReader reader = new BinaryReader(fs);
		byte[] bytelen = new byte[4];
		byte chk = 0;
		fs.Position = 52;
		bytelen = reader.ReadBytes(4);
		chk = reader.ReadByte();
		if (chk != 1) fs.Position = fs.Position - 1;
		fs.Position = fs.Position + Math.ToDec(getBytesAsHexString(bytelen,false)) + 4 + 4 + 4 + 4 + 2 + 2 + 4 + 4 + 1 + 4;
		bytelen = new byte[1];
		bytelen = reader.ReadBytes(1);
		if (bytelen[0] == 0)
		{
			bytelen = new byte[4];
			bytelen = reader.ReadBytes(4);
			Array.Reverse(bytelen);
			int IMGSize = Math.ToDec(getBytesAsHexString(bytelen,false));
			bytelen = new byte[IMGSize];
			// When the marker is nonzero, the array returned below is the one-byte marker itself.
			bytelen = reader.ReadBytes(IMGSize);
		}
		reader.Close();
		fs.Close();
		return bytelen;
	}
	/// <summary>
	/// Each byte gives two uppercase hex digits, so {0x1A, 0x05} gives "1A05". Spaced output adds a
	/// space after every byte, including the last: "1A 05 ".
	/// </summary>
	public static string getBytesAsHexString(byte[] byBytes,bool bSpaced)
	{
		char[] Hex = {'0','1','2','3','4','5','6','7','8','9', 'A','B','C','D','E','F'};
		int iAmount = (byBytes.Length * 2);
		if (bSpaced) iAmount = (byBytes.Length * 3);
		char[] cptrHexData = new char[iAmount];
		for (int i=0; i<byBytes.Length; i++)
		{
			int iData = byBytes[i];
			if (bSpaced)
			{
				cptrHexData[i * 3] = Hex[iData >> 4];
				cptrHexData[(i * 3) + 1] = Hex[iData & 0x0F];
				cptrHexData[(i * 3) + 2] = ' ';
			}
			else
			{
				cptrHexData[i * 2] = Hex[iData >> 4];
				cptrHexData[(i * 2) + 1] = Hex[iData & 0x0F];
			}
		}
		return new string(cptrHexData);
	}
	public static string getBytesAsCharString(byte[] byBytes)
	{
		int iAmount = byBytes.Length;
		char[] cptrHexData = new char[iAmount];
		for (int i=0; i<byBytes.Length; i++)
		{
			int iData = byBytes[i];
			// Each byte value becomes the char with the same code, with no encoding step.
			cptrHexData[i] = (char)iData;
		}
		return new string(cptrHexData);
	}
	public static byte[] MakeByteArray(string ToConvert, int FillSize, bool Reverse, bool FromChars)
	{
		int size = ToConvert.Length;
		byte[] baTemp;
		if (FillSize > 0) baTemp = new byte[FillSize];
		else if (FromChars) baTemp = new byte[size];
		else baTemp = new byte[size/2];
		for (int x = 0; x < baTemp.Length; x++)
		{
			if (FromChars)
			{
				ASCIIEncoding encAsc = new ASCIIEncoding();
				baTemp = encAsc.GetBytes(ToConvert);
				Array.Reverse(baTemp);
			}
			else
			{
				if (FillSize > 0)
				{
					// The first pass fills from the right end of the string, least significant
					// pair first. For "1A2B3" with FillSize 4 this yields {B3, A2, 01, 00};
					// missing high bytes stay 0.
					if (ToConvert.Length == (x * 2) + 2) baTemp[x] = (byte)Math.ToDec(ToConvert.Substring(ToConvert.Length - ((x * 2) + 2), 2));
					else if (ToConvert.Length == (x * 2) + 1) baTemp[x] = (byte)Math.ToDec(ToConvert.Substring(ToConvert.Length - ((x * 2) + 1), 1));
					else if(ToConvert.Length < (x * 2) + 2) baTemp[x] = 0;
					else baTemp[x] = (byte)Math.ToDec(ToConvert.Substring(ToConvert.Length - ((x * 2) + 2), 2));
				}
				else baTemp[x] = (byte)Math.ToDec(ToConvert.Substring(ToConvert.Length - ((x * 2) + 2), 2));
			}
		}
		// Reverse true returns the right-to-left order as built; false flips it, so the hex
		// example becomes {00, 01, A2, B3}. ASCII input comes back in text order when false.
		if (Reverse) return baTemp;
		else 
		{
			Array.Reverse(baTemp);
			return baTemp;
		}
	}
}
}
