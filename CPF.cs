namespace TELTEVAN
{
	public class CPF
	{
		public static long FetchCount(string DatPath)
		{
			if (CPF.ValidCPF(DatPath))
			{
				System.IO.FileStream fileStream = new System.IO.FileStream(DatPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(fileStream);
				byte[] array = new byte[4];
				fileStream.Position = 6L;
				array = binaryReader.ReadBytes(4);
				System.Array.Reverse(array);
				binaryReader.Close();
				fileStream.Close();
				return Math.ToDec(CPF.getBytesAsHexString(array, false));
			}
			return 0L;
		}
		public static bool ValidCPF(string DatPath)
		{
			System.IO.FileStream fileStream = new System.IO.FileStream(DatPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(fileStream);
			byte[] bytes = new byte[4];
			bytes = binaryReader.ReadBytes(4);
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
			string text = CPF.getBytesAsCharString(bytes);
			string[] array = text.Split(new char[]
			{
				'<'
			});
			string[] array2 = new string[(array.Length - 3) / 2];
			if (text.Substring(0, 22) == "<cGZPropertySetString>")
			{
				text = text.Remove(0, 22);
			}
			else
			{
				text = text.Remove(0, 44);
			}
			int num = 0;
			while (true)
			{
				text = text.Remove(0, text.IndexOf("<", 0));
				string key;
				if (text.IndexOf("AnyUint32", 0) < 6 && text.IndexOf("AnyUint32", 0) != -1)
				{
					key = "int";
				}
				else
				{
					if (text.IndexOf("AnyString", 0) < 6 && text.IndexOf("AnyString", 0) != -1)
					{
						key = "string";
					}
					else
					{
						if (text.IndexOf("AnyFloat32", 0) < 6 && text.IndexOf("AnyFloat32", 0) != -1)
						{
							key = "float";
						}
						else
						{
							key = "boolean";
						}
					}
				}
				text = text.Remove(0, text.IndexOf("=", 0) + 2);
				string text2 = text;
				text2 = text2.Remove(text2.IndexOf("\""), text2.Length - text2.IndexOf("\""));
				text = text.Remove(0, text.IndexOf(">", 0) + 1);
				string text3 = text;
				text3 = text3.Remove(text3.IndexOf("<"), text3.Length - text3.IndexOf("<"));
				array2[num] = string.Concat(new string[]
				{
					key,
					",",
					text2,
					",",
					text3
				});
				text = text.Remove(0, text.IndexOf("<", 0));
				text = text.Remove(0, 12);
				num++;
				if (text.IndexOf("cGZProp", 0) < 6)
				{
					break;
				}
			}
			fileStream.Close();
			binaryReader.Close();
			return array2;
		}
		public static string CreateCPF(string[] DataArray, string DatPath)
		{
			long num = (long)DataArray.Length;
			System.IO.FileStream fileStream = new System.IO.FileStream(DatPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
			System.IO.BinaryWriter binaryWriter = new System.IO.BinaryWriter(fileStream);
			byte[] value = CPF.MakeByteArray("e050e7cb0200", 0, false, false);
			binaryWriter.Write(value);
			value = CPF.MakeByteArray(TELTEVAN.Math.ToHex(num.ToString()), 4, true, false);
			binaryWriter.Write(value);
			for (long num2 = 0L; num2 != num; num2 += 1L)
			{
				string text = DataArray[num2];
				string[] array = text.Split(new char[]
				{
					','
				});
				switch (array[0])
				{
				case "int":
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
				value = CPF.MakeByteArray(TELTEVAN.Math.ToHex(array[1].Length.ToString()), 4, true, false);
				binaryWriter.Write(value);
				value = CPF.MakeByteArray(array[1], 0, false, true);
				binaryWriter.Write(value);
				if (array[0] == "string")
				{
					value = CPF.MakeByteArray(TELTEVAN.Math.ToHex(array[2].Length.ToString()), 4, true, false);
					binaryWriter.Write(value);
					value = CPF.MakeByteArray(array[2], 0, false, true);
					binaryWriter.Write(value);
				}
				else
				{
					if (array[0] == "boolean")
					{
						value = CPF.MakeByteArray(TELTEVAN.Math.ToHex(array[2]), 1, true, false);
						binaryWriter.Write(value);
					}
					else
					{
						if (array[0] == "int")
						{
							value = CPF.MakeByteArray(TELTEVAN.Math.ToHex(array[2]), 4, true, false);
							binaryWriter.Write(value);
						}
						else
						{
							value = CPF.MakeByteArray(System.BitConverter.SingleToInt32Bits(float.Parse(array[2], System.Globalization.CultureInfo.InvariantCulture)).ToString("X8"), 4, true, false);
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
			char[] array = new char[]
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
			int num = (int)byBytes.Length * 2;
			if (bSpaced)
			{
				num = (int)byBytes.Length * 3;
			}
			char[] array2 = new char[num];
			for (int i = 0; i < (int)byBytes.Length; i++)
			{
				int num2 = (int)byBytes[i];
				if (bSpaced)
				{
					array2[i * 3] = array[num2 >> 4];
					array2[i * 3 + 1] = array[num2 & 15];
					array2[i * 3 + 2] = ' ';
				}
				else
				{
					array2[i * 2] = array[num2 >> 4];
					array2[i * 2 + 1] = array[num2 & 15];
				}
			}
			return new string(array2);
		}
		public static string getBytesAsCharString(byte[] byBytes)
		{
			int num = (int)byBytes.Length;
			char[] array = new char[num];
			for (int i = 0; i < (int)byBytes.Length; i++)
			{
				int num2 = (int)byBytes[i];
				array[i] = (char)num2;
			}
			return new string(array);
		}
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
				if (FromChars)
				{
					System.Text.ASCIIEncoding aSCIIEncoding = new System.Text.ASCIIEncoding();
					array = aSCIIEncoding.GetBytes(ToConvert);
					System.Array.Reverse(array);
				}
				else
				{
					if (FillSize > 0)
					{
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
