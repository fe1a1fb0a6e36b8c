using System.IO;
using System;
using UnityEngine;
/// <summary>
/// Wraps one JSON file at directory + filename + ".json"; directory must end with a path separator
/// since the parts are joined without one.
/// </summary>
public class JSONFile<T>
{
	private string _directory;
	private string _filename;

	public JSONFile(string directory, string filename)
	{
		_directory = directory;
		_filename = filename;
	}

	public string Path
	{
		get { return _directory + _filename + ".json"; }
	}

	public string FileName
	{
		get { return _filename + ".json"; }
	}

	public T Load(Func<T> CustomCreate = null)
	{
		try
		{
			// A missing file is only created here when no CustomCreate is given, so a later
			// Load calls CustomCreate again until the caller saves.
			ValidateDirectory();
			bool exists = File.Exists(Path);
			if(exists == false && CustomCreate != null)
			{
				return CustomCreate();
			}
			ValidateFile();
			// When the file was missing and no CustomCreate is given, this reads the "{}" just
			// written, giving a default-filled object.
			string data = File.ReadAllText(Path);
			return BuildData(data);
		}
		catch(Exception e)
		{
			Debug.LogException(e);
		}
		// Reached only when an exception was logged; callers get null for reference types.
		return default(T);
	}

	public void Save(T data)
	{
		try
		{
			string json = JsonUtility.ToJson(data, true);
			WriteData(json);
		}
		catch(Exception e)
		{
			Debug.LogException(e);
		}
	}

	protected void WriteData(string data)
	{
		File.WriteAllText(Path, data);
	}

	/// <summary>
	/// Overriding this allows users to modify the abstract data before it returns in the
	/// Load<T> method. Good for when you want to add utility stuff to a class you don't have
	/// access to.
	/// </summary>
	protected virtual T BuildData(string data)
	{
		return JsonUtility.FromJson<T>(data);
	}

	public void Delete()
	{
		if(File.Exists(Path))
		{
			File.Delete(Path);
		}
	}

	private bool ValidateFile()
	{
		ValidateDirectory();
		bool exists = File.Exists(Path);
		if(exists == false)
		{
			// Writes "{}" so the file parses as an empty object on the next read.
			StreamWriter writer = File.CreateText(Path);
			writer.WriteLine("{}");
			writer.Close();
		}
		return exists;
	}

	private void ValidateDirectory()
	{
		DirectoryInfo d = new DirectoryInfo(_directory);
		if(d.Exists == false)
		{
			d.Create();
		}
	}
}
