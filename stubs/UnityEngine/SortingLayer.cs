// Stand-in for Unity's SortingLayer: the project's sorting layers by name, each with a stable id ("Default" is 0).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct SortingLayer
	{
		static readonly List<string> _names = new List<string> { "Default" };

		public static int NameToID(string name)
		{
			lock (_names)
			{
				int i = _names.IndexOf(name);
				if (i < 0)
				{
					_names.Add(name);
					i = _names.Count - 1;
				}
				return i;
			}
		}
	}
}
