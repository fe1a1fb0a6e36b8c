/*
 * Reads CSV files into objects and writes objects out as CSV lines. Import takes the first line as
 * column keys and splits each later line with a quote-aware splitter. It skips rows whose field
 * count differs from the key count or whose first field starts with '#', unquotes each key and
 * value into a dictionary, and hands it to a new T that decides whether the row is kept. Export
 * writes a header built by reflection over T's public fields and then its properties, followed by
 * each object's own output line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Be aware! Exportable and Importable naming is based off when it's coming FROM a CSV.
public interface CSVExportableObject
{
	string[] GetCsvHeader();
	string GetCSVOutput();
}

public interface CSVImportableObject
{
	/// <summary>
	/// Returning false drops the row from ImportFromCSV's result.
	/// </summary>
	bool InitFromCSVEntry(Dictionary<string, string> csvEntry);
}

public static class CSVUtility
{
	public static List<T> ImportFromCSV<T>(string path) where T : CSVImportableObject, new()
	{
		List<T> importedObjects = new List<T>();
		List<Dictionary<string, string>> csvEntries = LoadFromCSVFile(path);
		foreach(Dictionary<string, string> csvEntry in csvEntries)
		{
			T objectEntry = new T();
			
			if (objectEntry.InitFromCSVEntry(csvEntry))
            {
				importedObjects.Add(objectEntry);
			}
		}
		return importedObjects;
	}
	
	static List<Dictionary<string, string>> LoadFromCSVFile(string path)
	{
        string[] csvLines = File.ReadAllLines(path);
        // The header is split on every comma with no quote handling, and a file with no lines
        // makes csvLines[0] throw.
        string[] keys = csvLines[0].Split(',');
        IEnumerable<string> records = csvLines.Skip(1);
		List<Dictionary<string, string>> listOfDictionaries = new List<Dictionary<string, string>>();
		int rowNum = 1;
		foreach(string line in records)
        {
			string[] split = SplitCSV(line);
			if (split.Length == keys.Length)
            {
				if(!split[0].Trim().StartsWith("#"))
                {
					// ToDictionary throws if two header names are equal after unquoting.
					listOfDictionaries.Add(Enumerable.Range(0, split.Length).Select(index => index).ToDictionary(x => UnescapeCSV((keys[x])), x => UnescapeCSV(split[x])));
				}
			}
			++rowNum;
		}
		
		return listOfDictionaries;
	}

	public static void ExportToCSVFile<T>(string filename, List<T> objects) where T : CSVExportableObject
	{
		List<string> lines = new List<string>();

		string header = GetGenericCSVHeader<T>();
		lines.Add(header);

		foreach(T obj in objects)
        {
			lines.Add(obj.GetCSVOutput());
		}

		// turn the lines into an array of strings... because that's needed to write it.
		File.WriteAllLines(filename, lines.ToArray());
	}

	public static void InitFromFieldDictionary<T>(Dictionary<string, string> entryDictionary, T obj)
	{
		// Fields are matched to entries by exact name, and the raw string is assigned, so a
		// non-string field with a matching entry makes SetValue throw ArgumentException.
		FieldInfo[] fields = typeof(T).GetFields();
		foreach(FieldInfo field in fields)
		{
			string entry;
			if (entryDictionary.TryGetValue(field.Name, out entry))
			{
				field.SetValue(obj, entry);
			}
		}
	}

	public static string GetGenericCSVHeader<T>()
	{
		string header = string.Empty;
		int index = 0;
		
		// Reading in Fields
		FieldInfo[] fields = typeof(T).GetFields();
		foreach(FieldInfo field in fields)
		{
			// index carries on into the properties loop, so a comma precedes the first property
			// only when a field came before it; fields x,y and property Z give "x,y,Z".
			if (index == 0)
            {
				header += field.Name;
			}
            else
            {
				header += "," + field.Name;
			}
			++index;
		}
		
		// Reading in Properties
		PropertyInfo[] properties = typeof(T).GetProperties();
		foreach(PropertyInfo property in properties)
		{
			if(index == 0)
			{
				header += property.Name;
			}
            else
            {
				header += "," + property.Name;
			}
			++index;
		}
		return header;
	}
	
	/// <summary>
	/// Values are written in their default string form, without quoting, in the same
	/// fields-then-properties order as GetGenericCSVHeader.
	/// </summary>
	public static string GetGenericCSVOutput<T>(T obj)
	{
		string output = string.Empty;
		int index = 0;
		
		FieldInfo[] fields = typeof(T).GetFields();
		foreach(var field in fields)
		{
			if(index == 0)
			{
				output += field.GetValue(obj);
			}
            else
            {
				output += "," + field.GetValue(obj);
			}
			++index;
		}

		PropertyInfo[] properties = typeof(T).GetProperties();
		foreach(var property in properties)
		{
			if(index == 0)
			{
				output += property.GetValue(obj, null);
			}
            else
            {
				output += "," + property.GetValue(obj, null);
			}
			++index;
		}

		return output;
	}

#region CSV Splitting
	/// <summary>
	/// Splits on commas outside double quotes; a lone quote toggles quoted mode and is dropped. For
	/// a,"b,""c""" the fields are a and b,""c"", which UnescapeCSV then turns into b,"c".
	/// </summary>
	static string[] SplitCSV(string text)
    {
		List<string> result = new List<string>();
		string current = string.Empty;
		bool inQuotes = false;
		for (int i = 0; i < text.Length; i++)
        {
			char c = text[i];
			if (c == '\"' && inQuotes && i + 1 < text.Length && text[i + 1] == '\"')
            {
				// Keep the doubled quote so UnescapeCSV collapses it.
				current += "\"\"";
				i++;
			}
            else if (c == '\"')
            {
				inQuotes = !inQuotes;
			}
            else if (c == ',' && !inQuotes)
            {
				result.Add(current);
				current = string.Empty;
			}
            else
            {
				current += c;
			}
		}
		// The last field is added after the loop, so an empty line yields one empty field and a
		// trailing comma yields a trailing empty field.
		result.Add(current);
		return result.ToArray();
	}
	
	static string UnescapeCSV(string csv)
    {
		if (csv.StartsWith("\"") && csv.EndsWith("\""))
        {
			csv = csv.Substring(1, csv.Length - 2);
		}
		csv = csv.Replace("\"\"", "\"");
		return csv;
	}
	
	static string EscapeCSV(string raw)
    {
		raw = raw.Replace("\"", "\"\"");
		raw = "\"" + raw + "\"";
		return raw;
	}
#endregion
}
