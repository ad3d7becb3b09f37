/*
 * Offers small string helpers for repetition, removing spaces and cleaning up filenames.
 */
#nullable enable

using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;


namespace ca.veltania.extensions
{
	public static class StringExtension
	{
		public static string Repeat(this string s, int repetitionCount)
		{
			StringBuilder repeatedString = new StringBuilder();
			for (int i = 0; i < repetitionCount; i++)
				repeatedString.Append(s);
			return repeatedString.ToString();
		}

		public static string ToValidFilename(this string name)
		{
			// Each character the platform rejects in file names is escaped into one character
			// class, so every such character becomes "_", e.g. "a/b" gives "a_b".
			var escapedCharacterRepresentation = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
			var reservedFilenameRegex = string.Format("[{0}]", escapedCharacterRepresentation);

			return Regex.Replace(name, reservedFilenameRegex, "_");
		}

		public static string RemoveSpaces(this string text)
		{
			// Only the plain space is removed; tabs and other whitespace stay.
			return text.Replace(" ", string.Empty);
		}
	}
}
