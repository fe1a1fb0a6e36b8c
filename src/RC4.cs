using System.Text;

/// <summary>
/// The RC4 stream cipher, used to encrypt a payload that goes out in a URL. The text is encrypted
/// as UTF-8 bytes and returned as lowercase hex, two digits a byte.
/// </summary>
public static class RC4
{
    public static string Encrypt(string key, string data)
    {
        byte[] keyBytes = Encoding.UTF8.GetBytes(key);
        byte[] dataBytes = Encoding.UTF8.GetBytes(data);
        byte[] result = Apply(keyBytes, dataBytes);

        StringBuilder hex = new StringBuilder(result.Length * 2);
        foreach (byte b in result)
        {
            hex.Append(b.ToString("x2"));
        }
        return hex.ToString();
    }

    private static byte[] Apply(byte[] key, byte[] data)
    {
        byte[] s = new byte[256];
        for (int i = 0; i < 256; i++)
        {
            s[i] = (byte)i;
        }

        int j = 0;
        for (int i = 0; i < 256; i++)
        {
            j = (j + s[i] + key[i % key.Length]) & 0xFF;
            Swap(s, i, j);
        }

        byte[] result = new byte[data.Length];
        int x = 0;
        int y = 0;
        for (int k = 0; k < data.Length; k++)
        {
            x = (x + 1) & 0xFF;
            y = (y + s[x]) & 0xFF;
            Swap(s, x, y);
            result[k] = (byte)(data[k] ^ s[(s[x] + s[y]) & 0xFF]);
        }
        return result;
    }

    private static void Swap(byte[] s, int i, int j)
    {
        byte temp = s[i];
        s[i] = s[j];
        s[j] = temp;
    }
}
