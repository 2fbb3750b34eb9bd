/*
 * Tests the TXTR, 3IDR, CPF and STR# readers and writers on files built byte by byte in a fresh
 * temporary directory for each test instance, which Dispose deletes. Files are marked read-only
 * before they are read, so a reader that asks for write access fails. Writers are called twice on
 * the same path, with the longer content first, so the expected lengths also show that the second
 * write replaces all of the old bytes.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace TELTEVAN
{
public class FileKindTests : IDisposable
{
	private readonly string Dir = Path.Combine(Path.GetTempPath(), "TELTEVAN-" + Guid.NewGuid().ToString("N"));

	public FileKindTests()
	{
		Directory.CreateDirectory(Dir);
	}
	public void Dispose()
	{
		Directory.Delete(Dir, true);
	}
	private string PathOf(string Name)
	{
		return Path.Combine(Dir, Name);
	}
	/// <summary>
	/// Concatenates the parts in order, copying byte arrays as they are and turning strings into
	/// ASCII bytes. Any other part type fails the string cast.
	/// </summary>
	private static byte[] Join(params object[] Parts)
	{
		MemoryStream ms = new MemoryStream();
		foreach (object Part in Parts)
		{
			byte[] Bytes = Part as byte[] ?? Encoding.ASCII.GetBytes((string)Part);
			ms.Write(Bytes, 0, Bytes.Length);
		}
		return ms.ToArray();
	}

	[Fact]
	public void TXTRGivesSizeAndImage()
	{
		byte[] Data = { 1, 2, 3, 4, 5 };
		// The same width, height, size and data are expected whether or not the extra byte 1 comes
		// before the name.
		foreach (bool WithMarker in new bool[] { true, false })
		{
			string DatPath = PathOf("texture" + WithMarker);
			// Layout: 52 zero bytes, then 0,0,0,4, the optional byte 1, the name tex1, the width
			// 64 and height 32 from BitConverter, 26 zero bytes, the data length 5, and the data.
			File.WriteAllBytes(DatPath, Join(new byte[52], new byte[] { 0, 0, 0, 4 }, WithMarker ? new byte[] { 1 } : new byte[0], "tex1",
				BitConverter.GetBytes(64), BitConverter.GetBytes(32), new byte[25], new byte[] { 0 }, BitConverter.GetBytes(Data.Length), Data));
			File.SetAttributes(DatPath, FileAttributes.ReadOnly);
			Assert.Equal(64, TXTR.FetchWidth(DatPath));
			Assert.Equal(32, TXTR.FetchHeight(DatPath));
			Assert.Equal(5, TXTR.FetchImageSize(DatPath));
			Assert.Equal(Data, TXTR.FetchImage(DatPath));
		}
	}

	[Fact]
	public void ThreeIDRWritesAndReadsBack()
	{
		string[] Entries = new string[13];
		// Each entry has four comma-separated eight-digit hex fields, and the last field counts up
		// so no two entries match.
		for (int i = 0; i < Entries.Length; i++) Entries[i] = "AC506764,1C050000,00000001," + i.ToString("X8");
		ThreeIDR.Create3IDR(Entries, PathOf("refs.3idr"));
		Array.Resize(ref Entries, 12);
		// Writing 12 entries over the earlier 13 must leave 12 + 12 × 16 = 204 bytes: a 12-byte
		// header and 16 bytes per entry.
		string DatPath = ThreeIDR.Create3IDR(Entries, PathOf("refs.3idr"));
		File.SetAttributes(DatPath, FileAttributes.ReadOnly);
		Assert.True(ThreeIDR.Valid3IDR(DatPath));
		Assert.Equal(2, ThreeIDR.FetchVersion(DatPath));
		Assert.Equal(12, ThreeIDR.FetchCount(DatPath));
		Assert.Equal(12 + 12 * 16, new FileInfo(DatPath).Length);
	}

	[Fact]
	public void CPFConvertsXMLToBinary()
	{
		string Body = "<cGZPropertySetString>\n"
			+ "<AnyUint32 key=\"age\" type=\"0xeb61e4f7\">32</AnyUint32>\n"
			+ "<AnyString key=\"name\" type=\"0x0b8bea18\">Bob</AnyString>\n"
			+ "<AnyFloat32 key=\"scale\" type=\"0xabc78708\">1.5</AnyFloat32>\n"
			+ "<AnyBoolean key=\"male\" type=\"0xcba908e1\">true</AnyBoolean>\n"
			+ "</cGZPropertySetString>\n";
		string[] Expected = { "int,age,32", "string,name,Bob", "float,scale,1.5", "boolean,male,true" };
		// XML with and without a declaration must give the same kind,key,value lines.
		foreach (string Xml in new string[] { "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + Body, Body })
		{
			string XmlPath = PathOf("props.xml" + Xml.Length);
			File.WriteAllText(XmlPath, Xml);
			File.SetAttributes(XmlPath, FileAttributes.ReadOnly);
			Assert.Equal(Expected, CPF.FetchXMLArray(XmlPath));
		}
		string DatPath = CPF.CreateCPF(Expected, PathOf("props.cpf"));
		File.SetAttributes(DatPath, FileAttributes.ReadOnly);
		Assert.True(CPF.ValidCPF(DatPath));
		Assert.Equal(4, CPF.FetchCount(DatPath));
		// Expected bytes: a 4-byte signature, 2,0, the count 4, then for each property its type ID
		// in little-endian order (0xeb61e4f7 becomes F7 E4 61 EB), a 4-byte key length and the
		// key, and the value. The values are 32 in four bytes, Bob after a 4-byte length, 1.5 as
		// the float bytes 00 00 C0 3F, and true as the single byte 1.
		byte[] Want = Join(new byte[] { 0xE0, 0x50, 0xE7, 0xCB, 2, 0, 4, 0, 0, 0 },
			new byte[] { 0xF7, 0xE4, 0x61, 0xEB, 3, 0, 0, 0 }, "age", new byte[] { 32, 0, 0, 0 },
			new byte[] { 0x18, 0xEA, 0x8B, 0x0B, 4, 0, 0, 0 }, "name", new byte[] { 3, 0, 0, 0 }, "Bob",
			new byte[] { 0x08, 0x87, 0xC7, 0xAB, 5, 0, 0, 0 }, "scale", new byte[] { 0, 0, 0xC0, 0x3F },
			new byte[] { 0xE1, 0x08, 0xA9, 0xCB, 4, 0, 0, 0 }, "male", new byte[] { 1 });
		Assert.Equal(Want, File.ReadAllBytes(DatPath));
	}

	[Fact]
	public void STRWritesAndReadsBack()
	{
		string[] Entries = { "Hello~!SEP!~greeting", "World~!SEP!~" };
		STR.CreateSTR(new string[] { "Goodbye~!SEP!~a longer farewell", "World~!SEP!~", "Again~!SEP!~" }, PathOf("strings.str"));
		string DatPath = STR.CreateSTR(Entries, PathOf("strings.str"));
		File.SetAttributes(DatPath, FileAttributes.ReadOnly);
		// 68 header bytes, plus 16 for Hello and greeting (13 characters) and 8 for World (5
		// characters), so each entry takes 3 bytes beyond its text.
		Assert.Equal(68 + 16 + 8, new FileInfo(DatPath).Length);
		Assert.True(STR.ValidSTR(DatPath));
		Assert.Equal(2, STR.FetchCount(DatPath));
		Assert.Equal(Entries, STR.FetchArray(DatPath));
	}

	[Fact]
	public void OtherKindsAndBadEntriesAreRefused()
	{
		string DatPath = PathOf("other.bin");
		File.WriteAllBytes(DatPath, Join("not one of the game's file kinds, just text that is long enough to read past 68 bytes"));
		Assert.False(ThreeIDR.Valid3IDR(DatPath));
		Assert.False(CPF.ValidCPF(DatPath));
		Assert.False(STR.ValidSTR(DatPath));
		// A file that fails validation reports a count of 0, and its array holds only Error.
		Assert.Equal(0, ThreeIDR.FetchCount(DatPath));
		Assert.Equal(0, CPF.FetchCount(DatPath));
		Assert.Equal(0, STR.FetchCount(DatPath));
		Assert.Equal(new string[] { "Error" }, STR.FetchArray(DatPath));
		// 64 zero bytes, then FD FF 01 00 02, Hi and two zero bytes. This entry comes back as the
		// fixed error entry instead of Hi.
		File.WriteAllBytes(DatPath, Join(new byte[64], new byte[] { 0xFD, 0xFF, 1, 0, 2 }, "Hi", new byte[] { 0, 0 }));
		Assert.Equal(new string[] { "LANGUAGE ERROR~!SEP!~I SUCK" }, STR.FetchArray(DatPath));
	}
}
}
