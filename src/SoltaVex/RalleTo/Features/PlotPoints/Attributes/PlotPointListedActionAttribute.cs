/*
 * Marks an action class, with an optional menu path that defaults to null, such as "Overlay
 * Actions/Wait For/Duration".
 */
using System;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Attributes
{
	public class PlotPointListedActionAttribute : Attribute
	{
		public PlotPointListedActionAttribute(string menu = null)
		{
			this.menu = menu;
		}

		public string menu { get; private set; }
	}
}
