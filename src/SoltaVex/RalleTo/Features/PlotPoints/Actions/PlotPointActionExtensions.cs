/*
 * Flattens nested plot point actions depth first, yielding each group before its children; for
 * example [A, G(B, C), D] gives A, G, B, C, D.
 */
using System.Collections.Generic;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
	public static class PlotPointActionExtensions
	{
		public static IEnumerable<PlotPointAction> GetFlatActionList(this IEnumerable<PlotPointAction> self)
		{
			foreach (var action in self)
			{
				PlotPointGroupAction grp = action as PlotPointGroupAction;
				if (grp != null)
				{
					yield return grp;
					// The recursion handles groups inside groups.
					foreach (var grpAction in GetFlatActionList(grp.subActions))
					{
						yield return grpAction;
					}
					continue;
				}
				yield return action;
			}
		}
	}
}
