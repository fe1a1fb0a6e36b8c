using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using UnityEngine;

public static class WWWExtensions
{
    /// <summary>
    /// Get data from a WWWForm with uppercase hex codes
    /// </summary>
    /// <returns>Data array with uppercase hex codes</returns>
    public static byte[] GetDataWithUppercaseHexCodes(this WWWForm self)
    {
        var dataString = Encoding.UTF8.GetString(self.data);
        // Uppercases only the two hex digits after each percent sign, so %2f becomes %2F. Other
        // text passes through.
        var matcher = new Regex("%[a-fA-F0-9]{2}");
        var matches = matcher.Matches(dataString);
        return Encoding.UTF8.GetBytes(matcher.Replace(dataString, match => match.Value.ToUpper()));
    }
}
