// Plain stand-in for the namespace Prime31 that the vendor's plugins declare ("using Prime31;" needs it). It holds
// the plain text form P31Prefs stores a dictionary in: one entry a line, "key<TAB>type<TAB>value", key and value
// escaped; the type letter (i int, l long, f float, d double, b bool, s string) brings the value back as it was.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace Prime31
{
	public static class DictionaryText
	{
		public static string Encode(Hashtable dictionary)
		{
			StringBuilder text = new StringBuilder();
			if (dictionary == null)
				return string.Empty;
			foreach (DictionaryEntry entry in dictionary)
			{
				object v = entry.Value;
				string type = v is int ? "i" : v is long ? "l" : v is float ? "f" : v is double ? "d" : v is bool ? "b" : "s";
				string value = v == null ? string.Empty : v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture)
					: v is double ? ((double)v).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
				text.Append(Uri.EscapeDataString(entry.Key.ToString())).Append('\t').Append(type).Append('\t')
					.Append(Uri.EscapeDataString(value)).Append('\n');
			}
			return text.ToString();
		}

		public static Hashtable Decode(string text)
		{
			Hashtable dictionary = new Hashtable();
			if (string.IsNullOrEmpty(text))
				return dictionary;
			foreach (string line in text.Split('\n'))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				string key = Uri.UnescapeDataString(parts[0]);
				string value = Uri.UnescapeDataString(parts[2]);
				CultureInfo c = CultureInfo.InvariantCulture;
				switch (parts[1])
				{
					case "i": dictionary[key] = int.Parse(value, c); break;
					case "l": dictionary[key] = long.Parse(value, c); break;
					case "f": dictionary[key] = float.Parse(value, c); break;
					case "d": dictionary[key] = double.Parse(value, c); break;
					case "b": dictionary[key] = bool.Parse(value); break;
					default: dictionary[key] = value; break;
				}
			}
			return dictionary;
		}
	}
}
