using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace io.veltania.extensions
{
	public static class StringExtension
	{
		public static string Repeat(this string s, int repetitionCount)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < repetitionCount; i++)
			{
				sb.Append(s);
			}
			return sb.ToString();
		}

		/// <summary>
		///		Returns a safe valid filename from a string removing any invalid characters
		///		Valid only for Windows Filesystems
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public static string ToValidFilename(this string name)
		{
			// return filename removed of invalid chars
			var invalidChars = Path.GetInvalidFileNameChars();
			string escapedInvalidChars = Regex.Escape(new string(invalidChars));
			// First branch replaces trailing dots, with any invalid characters before them, by one
			// underscore; second replaces each run of invalid characters with one, e.g. "a<>b."
			// gives "a_b_".
			string invalidCharsPattern = string.Format(@"([{0}]*\.+$)|([{0}]+)", escapedInvalidChars);

			return Regex.Replace(name, invalidCharsPattern, "_");
		}

		public static string RemoveSpaces(this string text)
		{
			// Only the space character is removed; tabs and other whitespace stay.
			return text.Replace(" ", "");
		}
	}
}
