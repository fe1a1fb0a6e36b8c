// Stand-in for the SRF utility library (namespaces SRF and SRF.UI.Layout): the Transform extension that destroys a
// transform's children, and the view interface of its virtualized layout group.
using UnityEngine;

namespace SRF
{
	public static class SRFTransformExtensions
	{
		public static void DestroyChildren(this Transform t)
		{
			for (int i = t.childCount - 1; i >= 0; i--)
			{
				Object.Destroy(t.GetChild(i).gameObject);
			}
		}
	}
}

namespace SRF.UI.Layout
{
	// A row of a virtualized list: the list hands each visible row the data it shows.
	public interface IVirtualView
	{
		void SetDataContext(object data);
	}
}
