/*
 * Identifies the file given by trying the STR#, 3IDR and CPF checks in that order, then text
 * starting with '<' as CPF XML, and prints a summary. A file that fails every test is read as a
 * TXTR texture, with no check of its own.
 */
using System;
using System.IO;
using TELTEVAN;

public class Program
{
	public static int Main(string[] args)
	{
		if (args.Length == 0 || !File.Exists(args[0]))
		{
			Console.WriteLine("usage: dotnet run --project example -- FILE [OUT]");
			return 1;
		}
		string DatPath = args[0];
		if (STR.ValidSTR(DatPath))
		{
			Console.WriteLine("STR# entries: " + STR.FetchCount(DatPath));
			foreach (string Entry in STR.FetchArray(DatPath))
			{
				// Each entry joins a value and a description with ~!SEP!~, so Parts[0] is the
				// value and Parts[1] the description.
				string[] Parts = Entry.Split(new string[] { "~!SEP!~" }, StringSplitOptions.None);
				Console.WriteLine("value: " + Parts[0] + " | description: " + Parts[1]);
			}
		}
		else if (ThreeIDR.Valid3IDR(DatPath)) Console.WriteLine("3IDR version: " + ThreeIDR.FetchVersion(DatPath) + ", entries: " + ThreeIDR.FetchCount(DatPath));
		else if (CPF.ValidCPF(DatPath)) Console.WriteLine("CPF properties: " + CPF.FetchCount(DatPath));
		else if (File.ReadAllText(DatPath).StartsWith("<"))
		{
			string[] Properties = CPF.FetchXMLArray(DatPath);
			foreach (string Property in Properties) Console.WriteLine(Property);
			// With an OUT path, the XML properties are written as binary CPF, and the returned
			// path is read back for its count.
			if (args.Length > 1) Console.WriteLine("CPF properties in " + CPF.CreateCPF(Properties, args[1]) + ": " + CPF.FetchCount(args[1]));
		}
		else Console.WriteLine("TXTR width: " + TXTR.FetchWidth(DatPath) + ", height: " + TXTR.FetchHeight(DatPath) + ", image size: " + TXTR.FetchImageSize(DatPath));
		return 0;
	}
}
