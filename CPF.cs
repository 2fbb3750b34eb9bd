/*
 * Reads and writes a binary property file, recognised by its first four bytes, and converts
 * property lists from an XML-like text form. FetchXMLArray turns text of property elements into
 * "type,name,value" strings. CreateCPF writes those strings as a header, then a 4-byte count, then
 * for each entry a type code, a length-prefixed ASCII name and a value sized by its type.
 * FetchCount checks the file with ValidCPF and then reads the count back. The hex and byte helpers
 * at the end serve both directions, and each public method opens and closes its own stream, so no
 * state is shared between calls.
 */
namespace TELTEVAN
{
	public class CPF
	{
		public static long FetchCount(string DatPath)
		{
			// ValidCPF opens the file separately. A file with a different header gives 0 rather
			// than an exception.
			if (CPF.ValidCPF(DatPath))
			{
				System.IO.FileStream fileStream = new System.IO.FileStream(DatPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(fileStream);
				byte[] array = new byte[4];
				// Offset 6 skips the 4-byte header mark and the two bytes after it, as CreateCPF
				// lays them out. The count is stored least significant byte first, so the reversal
				// puts it in reading order: bytes 2C 01 00 00 become "0000012C".
				fileStream.Position = 6;
				array = binaryReader.ReadBytes(4);
				System.Array.Reverse(array);
				binaryReader.Close();
				fileStream.Close();
				return Math.ToDec(CPF.getBytesAsHexString(array, false));
			}
			return 0;
		}
		public static bool ValidCPF(string DatPath)
		{
			System.IO.FileStream fileStream = new System.IO.FileStream(DatPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(fileStream);
			byte[] bytes = new byte[4];
			bytes = binaryReader.ReadBytes(4);
			// The first four bytes are compared as uppercase hex. A file shorter than four bytes
			// gives a shorter string and so returns false, while a missing file throws from the
			// FileStream constructor.
			if (CPF.getBytesAsHexString(bytes, false) != "E050E7CB")
			{
				binaryReader.Close();
				fileStream.Close();
				return false;
			}
			binaryReader.Close();
			fileStream.Close();
			return true;
		}
		public static string[] FetchXMLArray(string DatPath)
		{
			System.IO.FileStream fileStream = new System.IO.FileStream(DatPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(fileStream);
			byte[] bytes = new byte[(int)fileStream.Length];
			bytes = binaryReader.ReadBytes((int)fileStream.Length);
			// Each byte maps to one char, so string positions match byte positions.
			string text = CPF.getBytesAsCharString(bytes);
			string[] tags = text.Split('<');
			// Each property adds an opening and a closing piece, and the root's two tags plus the
			// leading empty piece make up the 3. For example, a root with one property splits into
			// 5 pieces, and (5-3)/2 gives 1.
			string[] properties = new string[(tags.Length - 3) / 2];
			// When the text does not begin with this root tag, a fixed 44-character prefix is
			// dropped instead. Substring throws if the text is shorter than 22 chars.
			if (text.Substring(0, 22) == "<cGZPropertySetString>")
			{
				text = text.Remove(0, 22);
			}
			else
			{
				text = text.Remove(0, 44);
			}
			int index = 0;
			while (true)
			{
				text = text.Remove(0, text.IndexOf("<", 0));
				string type;
				// The type name must start within the first 6 chars, that is inside the current
				// tag and not a later one. Any tag that is not an int, string or float tag counts
				// as boolean.
				if (text.IndexOf("AnyUint32", 0) < 6 && text.IndexOf("AnyUint32", 0) != -1)
				{
					type = "int";
				}
				else
				{
					if (text.IndexOf("AnyString", 0) < 6 && text.IndexOf("AnyString", 0) != -1)
					{
						type = "string";
					}
					else
					{
						if (text.IndexOf("AnyFloat32", 0) < 6 && text.IndexOf("AnyFloat32", 0) != -1)
						{
							type = "float";
						}
						else
						{
							type = "boolean";
						}
					}
				}
				// Skipping past the `="` lets the name run up to the next quote. The value is the
				// text between the following '>' and the next '<'.
				text = text.Remove(0, text.IndexOf("=", 0) + 2);
				string name = text.Remove(text.IndexOf("\""), text.Length - text.IndexOf("\""));
				text = text.Remove(0, text.IndexOf(">", 0) + 1);
				string value = text.Remove(text.IndexOf("<"), text.Length - text.IndexOf("<"));
				properties[index] = type + "," + name + "," + value;
				text = text.Remove(0, text.IndexOf("<", 0));
				// Twelve chars is the length of a closing tag such as "</AnyUint32>". Any leftover
				// of a longer tag is dropped by the skip to '<' at the top of the loop.
				text = text.Remove(0, 12);
				index++;
				// The loop stops when "cGZProp" starts within 6 chars, meaning the root's closing
				// tag comes next. It also stops when the text is absent, because IndexOf then
				// gives -1.
				if (text.IndexOf("cGZProp", 0) < 6)
				{
					break;
				}
			}
			fileStream.Close();
			binaryReader.Close();
			return properties;
		}
		public static string CreateCPF(string[] DataArray, string DatPath)
		{
			long count = DataArray.Length;
			System.IO.FileStream fileStream = new System.IO.FileStream(DatPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
			System.IO.BinaryWriter binaryWriter = new System.IO.BinaryWriter(fileStream);
			// Reverse false keeps string order, so the file starts E0 50 E7 CB 02 00, and ValidCPF
			// checks the first four of these bytes.
			byte[] value = CPF.MakeByteArray("e050e7cb0200", 0, false, false);
			binaryWriter.Write(value);
			// The count goes in as 4 bytes, least significant first, at offset 6, which is where
			// FetchCount reads it.
			value = CPF.MakeByteArray(TELTEVAN.Math.ToHex(count.ToString()), 4, true, false);
			binaryWriter.Write(value);
			for (long i = 0; i != count; i++)
			{
				// Entries take the form FetchXMLArray produces. A comma inside a name or value
				// splits it into more fields.
				string[] fields = DataArray[i].Split(',');
				switch (fields[0])
				{
				case "int":
					// With Reverse true, the type code bytes come out in the reverse of string
					// order, so "EB61E4F7" is written F7 E4 61 EB. An unrecognised type writes no
					// code but still writes its name and value.
					value = CPF.MakeByteArray("EB61E4F7", 0, true, false);
					binaryWriter.Write(value);
					break;
				case "string":
					value = CPF.MakeByteArray("0B8BEA18", 0, true, false);
					binaryWriter.Write(value);
					break;
				case "float":
					value = CPF.MakeByteArray("ABC78708", 0, true, false);
					binaryWriter.Write(value);
					break;
				case "boolean":
					value = CPF.MakeByteArray("CBA908E1", 0, true, false);
					binaryWriter.Write(value);
					break;
				}
				// The name length is a 4-byte little-endian number, followed by the name's ASCII
				// bytes.
				value = CPF.MakeByteArray(TELTEVAN.Math.ToHex(fields[1].Length.ToString()), 4, true, false);
				binaryWriter.Write(value);
				value = CPF.MakeByteArray(fields[1], 0, false, true);
				binaryWriter.Write(value);
				if (fields[0] == "string")
				{
					value = CPF.MakeByteArray(TELTEVAN.Math.ToHex(fields[2].Length.ToString()), 4, true, false);
					binaryWriter.Write(value);
					value = CPF.MakeByteArray(fields[2], 0, false, true);
					binaryWriter.Write(value);
				}
				else
				{
					if (fields[0] == "boolean")
					{
						// Boolean values take a single byte.
						value = CPF.MakeByteArray(TELTEVAN.Math.ToHex(fields[2]), 1, true, false);
						binaryWriter.Write(value);
					}
					else
					{
						if (fields[0] == "int")
						{
							value = CPF.MakeByteArray(TELTEVAN.Math.ToHex(fields[2]), 4, true, false);
							binaryWriter.Write(value);
						}
						else
						{
							// The float's IEEE bits become eight hex digits, so 1.5 gives
							// "3FC00000" and is written 00 00 C0 3F. The invariant culture makes
							// '.' the decimal separator whatever the locale.
							value = CPF.MakeByteArray(System.BitConverter.SingleToInt32Bits(float.Parse(fields[2], System.Globalization.CultureInfo.InvariantCulture)).ToString("X8"), 4, true, false);
							binaryWriter.Write(value);
						}
					}
				}
			}
			binaryWriter.Close();
			fileStream.Close();
			return DatPath;
		}
		public static string getBytesAsHexString(byte[] byBytes, bool bSpaced)
		{
			char[] hexDigits = new char[]
			{
				'0',
				'1',
				'2',
				'3',
				'4',
				'5',
				'6',
				'7',
				'8',
				'9',
				'A',
				'B',
				'C',
				'D',
				'E',
				'F'
			};
			// In spaced mode a space follows every byte, including the last, so E0 50 becomes "E0
			// 50 ".
			int size = byBytes.Length * 2;
			if (bSpaced)
			{
				size = byBytes.Length * 3;
			}
			char[] chars = new char[size];
			for (int i = 0; i < byBytes.Length; i++)
			{
				int data = byBytes[i];
				if (bSpaced)
				{
					chars[i * 3] = hexDigits[data >> 4];
					chars[i * 3 + 1] = hexDigits[data & 15];
					chars[i * 3 + 2] = ' ';
				}
				else
				{
					chars[i * 2] = hexDigits[data >> 4];
					chars[i * 2 + 1] = hexDigits[data & 15];
				}
			}
			return new string(chars);
		}
		public static string getBytesAsCharString(byte[] byBytes)
		{
			int size = byBytes.Length;
			char[] chars = new char[size];
			for (int i = 0; i < byBytes.Length; i++)
			{
				int data = byBytes[i];
				// No text decoding is done: each byte becomes the char with the same code from 0
				// to 255.
				chars[i] = (char)data;
			}
			return new string(chars);
		}
		/// <summary>
		/// In hex mode, digits are taken in pairs from the end of the string, so array[0] holds the
		/// least significant byte. FillSize fixes the length, pads with zeros and drops excess high
		/// digits. Reverse true keeps this order, and false flips it back to string order.
		/// </summary>
		public static byte[] MakeByteArray(string ToConvert, int FillSize, bool Reverse, bool FromChars)
		{
			int length = ToConvert.Length;
			byte[] array;
			if (FillSize > 0)
			{
				array = new byte[FillSize];
			}
			else
			{
				if (FromChars)
				{
					array = new byte[length];
				}
				else
				{
					array = new byte[length / 2];
				}
			}
			for (int i = 0; i < array.Length; i++)
			{
				// Each pass replaces the array with reversed ASCII bytes, and the final reversal
				// restores text order when Reverse is false. An empty string skips the loop and
				// gives an empty array.
				if (FromChars)
				{
					System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
					array = encoding.GetBytes(ToConvert);
					System.Array.Reverse(array);
				}
				else
				{
					if (FillSize > 0)
					{
						// For "12C" with FillSize 4, i=0 takes "2C" and i=1 takes the odd leftover
						// "1". i=2 and i=3 are zero, which gives 2C 01 00 00.
						if (ToConvert.Length == i * 2 + 2)
						{
							array[i] = (byte)Math.ToDec(ToConvert.Substring(ToConvert.Length - (i * 2 + 2), 2));
						}
						else
						{
							if (ToConvert.Length == i * 2 + 1)
							{
								array[i] = (byte)Math.ToDec(ToConvert.Substring(ToConvert.Length - (i * 2 + 1), 1));
							}
							else
							{
								if (ToConvert.Length < i * 2 + 2)
								{
									array[i] = 0;
								}
								else
								{
									array[i] = (byte)Math.ToDec(ToConvert.Substring(ToConvert.Length - (i * 2 + 2), 2));
								}
							}
						}
					}
					else
					{
						// Without FillSize the array has length/2 entries, so an odd-length string
						// loses its first digit.
						array[i] = (byte)Math.ToDec(ToConvert.Substring(ToConvert.Length - (i * 2 + 2), 2));
					}
				}
			}
			if (Reverse)
			{
				return array;
			}
			System.Array.Reverse(array);
			return array;
		}
	}
}
