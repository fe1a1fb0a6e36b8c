using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints
{
	/// <summary>
	/// Names a scene object indirectly so a plot point asset can point at it; it is turned into a
	/// GameObject at run time through IPlotPointDelegate.
	/// </summary>
	public abstract class PlotPointObjectReference : ScriptableObject
	{
		/// <summary>
		/// Clone this instance.
		/// </summary>
		/// <returns>A copy of this instance.</returns>
		public abstract PlotPointObjectReference Clone();

		/// <summary>
		/// Resolve a reference to a game object via a plot point delegate.
		/// </summary>
		/// <returns>The game object.</returns>
		/// <param name="del">Del.</param>
		public abstract GameObject Resolve (IPlotPointDelegate del);

	}

	/// <summary>
	/// Carries no data and always resolves to the delegate's template root.
	/// </summary>
	public class PlotPointRootReference : PlotPointObjectReference
	{
		/// <summary>
		/// Create a root reference.
		/// </summary>
		/// <returns>The create.</returns>
		public static PlotPointRootReference Create ()
		{
			return (PlotPointRootReference) ScriptableObject.CreateInstance <PlotPointRootReference>();
		}

		/// <summary>
		/// Resolve a reference to a game object via a plot point delegate.
		/// </summary>
		/// <returns>The game object.</returns>
		/// <param name="del">Del.</param>
		public override GameObject Resolve (IPlotPointDelegate del)
		{
			return del.LookupTemplateRoot();
		}

		/// <summary>
		/// Clone this instance.
		/// </summary>
		/// <returns>A copy of this instance.</returns>
		public override PlotPointObjectReference Clone ()
		{
			return Create ();
		}

		/// <summary>
		/// Determines if the instance is semantically equal to another instance.
		/// </summary>
		/// <returns><c>true</c>, if the instance is semantically equal to the passed object., <c>false</c> otherwise.</returns>
		/// <param name="o">The object to check for equality.</param>
		public override bool Equals (object o)
		{
			// Any PlotPointRootReference counts as equal to any other.
			return (o as PlotPointRootReference) != null;
		}

		/// <summary>
		/// Get a string representation of this refernece.
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString ()
		{
			return string.Format ("Template");
		}
	}

	/// <summary>
	/// Points at a character by its string key. The key is passed to the delegate unchanged when
	/// resolving.
	/// </summary>
	public class PlotPointCharacterReference : PlotPointObjectReference
	{
		[SerializeField]
		[Attributes.ContextCharacter]
		private string _character;

		public static PlotPointCharacterReference Create (string character)
		{
			var result = ScriptableObject.CreateInstance<PlotPointCharacterReference> ();
			// Assigned after CreateInstance because a ScriptableObject cannot take constructor
			// arguments.
			result._character = character;
			return result;
		}

		public string character {
			get {
				return _character;
			}
		}

		/// <summary>
		/// Resolve a reference to a game object via a plot point delegate.
		/// </summary>
		/// <returns>The game object.</returns>
		/// <param name="del">Del.</param>
		public override GameObject Resolve (IPlotPointDelegate del)
		{
			return del.LookupCharacterRoot(character);
		}

		/// <summary>
		/// Get a string representation of this refernece.
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString ()
		{
			// Returns null when no character is set.
			return character;
		}

		/// <summary>
		/// Clone this instance.
		/// </summary>
		/// <returns>A copy of this instance.</returns>
		public override PlotPointObjectReference Clone ()
		{
			return Create (character);
		}

		/// <summary>
		/// Determines if the instance is semantically equal to another instance.
		/// </summary>
		/// <returns><c>true</c>, if the instance is semantically equal to the passed object., <c>false</c> otherwise.</returns>
		/// <param name="o">The object to check for equality.</param>
		public override bool Equals (object o)
		{
			var other = o as PlotPointCharacterReference;
			// String == compares ordinally, so keys differing only in case are not equal, while
			// two unset keys are.
			return other != null && other._character == _character;
		}

	}
}
