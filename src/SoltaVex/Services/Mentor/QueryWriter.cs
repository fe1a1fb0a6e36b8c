/*
 * WriteData sorts the keys and writes each pair, and WriteValue turns every value into text.
 * WriteValue calls back into WriteData for nested tables and calls itself for list items, so
 * tables and lists nest to any depth.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// Writes a hashtable as a query string in a fixed order (keys sorted ordinally), so the same
    /// data always gives the same text to sign: key=value pairs joined by '&amp;', keys and values
    /// URL-escaped, nested tables in braces and lists in brackets.
    /// </summary>
    public static class QueryWriter
    {
        public static string WriteData(Hashtable data)
        {
            if (data == null)
                return string.Empty;

            List<string> keys = data.Keys.Cast<object>().Select(key => Convert.ToString(key, CultureInfo.InvariantCulture)).ToList();
            // Ordinal sorting compares character codes and ignores the device's culture, so
            // capitals come first: keys "id", "Level" and "a" are written as Level, a, id.
            keys.Sort(StringComparer.Ordinal);

            StringBuilder builder = new StringBuilder();
            foreach (string key in keys)
            {
                if (builder.Length > 0)
                    builder.Append('&');
                builder.Append(Uri.EscapeDataString(key));
                builder.Append('=');
                builder.Append(WriteValue(data[key]));
            }
            return builder.ToString();
        }

        private static string WriteValue(object value)
        {
            if (value == null)
                return string.Empty;
            if (value is Hashtable)
                return "{" + WriteData(value as Hashtable) + "}";
            // Other dictionaries are copied into a Hashtable so that their keys are sorted and
            // escaped the same way.
            if (value is IDictionary)
            {
                Hashtable table = new Hashtable();
                foreach (DictionaryEntry entry in value as IDictionary)
                    table[entry.Key] = entry.Value;
                return "{" + WriteData(table) + "}";
            }
            // Strings must be handled before IEnumerable, or a string would be written as a list
            // of its characters.
            if (value is string)
                return Uri.EscapeDataString(value as string);
            if (value is IEnumerable)
            {
                List<string> items = new List<string>();
                foreach (object item in value as IEnumerable)
                    items.Add(WriteValue(item));
                // A list holding 1 and "x y" is written as [1,x%20y].
                return "[" + string.Join(",", items.ToArray()) + "]";
            }
            // Booleans are written in lower case, where bool.ToString would give "True".
            if (value is bool)
                return (bool)value ? "true" : "false";
            // The invariant culture keeps 1.5 as "1.5" on every device.
            if (value is IFormattable)
                return Uri.EscapeDataString((value as IFormattable).ToString(null, CultureInfo.InvariantCulture));
            return Uri.EscapeDataString(value.ToString());
        }
    }
}
