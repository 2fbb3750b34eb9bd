/*
 * Converts hexadecimal text to an int, and decimal text to uppercase hexadecimal, with true or
 * false becoming 1 or 0.
 */
using System;
using System.Globalization;

namespace TELTEVAN
{
public class Math
{
	public static int ToDec(string Hex)
	{
		return Convert.ToInt32(Hex, 16);
	}
	public static string ToHex(string Dec)
	{
		bool Flag;
		if (bool.TryParse(Dec, out Flag)) return Flag ? "1" : "0";
		return long.Parse(Dec, CultureInfo.InvariantCulture).ToString("X");
	}
}
}
