// Stand-in for Unity's Texture and Texture2D: a texture's size. Images read from bytes (LoadImage, downloads)
// take their width and height from the PNG or JPEG header; the pixels are not decoded (art is blank).
namespace UnityEngine
{
	public class Texture : Object
	{
		[SerializeField] protected int _width, _height;

		public virtual int width => _width;
		public virtual int height => _height;
	}

	public class Texture2D : Texture
	{
		Texture2D() { }
		public Texture2D(int width, int height) { _width = width; _height = height; }

		// size from a PNG (IHDR) or JPEG (SOFn) header; false when the bytes are neither
		public bool LoadImage(byte[] data)
		{
			if (data == null) return false;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				_width = BigEndian(data, 16, 4);
				_height = BigEndian(data, 20, 4);
				return true;
			}
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 9 < data.Length;)
				{
					if (data[i] != 0xFF) { i++; continue; }
					byte marker = data[i + 1];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						_height = BigEndian(data, i + 5, 2);
						_width = BigEndian(data, i + 7, 2);
						return true;
					}
					i += 2 + BigEndian(data, i + 2, 2);
				}
			}
			return false;
		}

		static int BigEndian(byte[] d, int at, int n)
		{
			int v = 0;
			for (int i = 0; i < n; i++) v = (v << 8) | d[at + i];
			return v;
		}
	}
}
