/// <summary>
/// For saving out string based data without the use of JSONUtility.
/// </summary>
public class JSONStringFile : JSONFile<string>
{
	/// <summary>
	/// Data is written and returned as raw text, with no JSON conversion either way.
	/// </summary>
	public JSONStringFile(string directory, string filename) : base(directory, filename) { }

	/// <summary>
	/// Hides the base Save so the string is written as-is; a call through a JSONFile&lt;string&gt;
	/// reference still uses JsonUtility.
	/// </summary>
	public void Save(string data)
	{
		WriteData(data);
	}

	protected override string BuildData(string data)
	{
		return data;
	}
}
