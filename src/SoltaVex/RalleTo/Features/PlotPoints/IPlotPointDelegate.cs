using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints
{
	/// <summary>
	/// What a plot point action is performed against: the running plot point. It holds the
	/// template (the stage of a scene plot point, with its slots and shots), the characters set up
	/// in the slots, and whether taps on the plot point are ignored (an action that waits for the
	/// player to tap something else sets ignoreTaps while it waits).
	/// </summary>
	public interface IPlotPointDelegate
	{
		bool ignoreTaps { get; set; }

		/// <summary>
		/// The template instance, or null when none is set.
		/// </summary>
		GameObject LookupTemplateRoot();

		/// <summary>
		/// The character set up under the given name, or null.
		/// </summary>
		GameObject LookupCharacterRoot(string character);

		/// <summary>
		/// Replaces the template with an instance of the given one (none for null).
		/// </summary>
		void SetTemplate(GameObject template);

		/// <summary>
		/// Puts an instance of the character prefab in the template's slot, mirrored when flip is
		/// set, and records it under the character name.
		/// </summary>
		void SetUpSlot(string slotName, string characterName, GameObject characterPrefab, bool flip);

		/// <summary>
		/// Moves the template so the named shot is in view, over the given time.
		/// </summary>
		IEnumerator TransitionShot(string shot, ShotTransition transition, float transitionTime, AnimationCurve customCurve);
	}
}
