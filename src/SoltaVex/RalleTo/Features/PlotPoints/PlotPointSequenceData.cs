using System;
using System.Collections.Generic;
using SoltaVex.RalleTo.Features.PlotPoints.Actions;
using SoltaVex.Services.Localization;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints
{
	/// <summary>
	/// A plot point: a sequence of dialog screens played by PlotPointDialog. Each screen first runs
	/// its actions in order (each one finishing before the next starts), then, when it has text,
	/// shows the text with the speaker's name and waits for the player's tap.
	/// </summary>
	[CreateAssetMenu(menuName = "Data/Plot Points/Plot Point Sequence Data")]
	public class PlotPointSequenceData : ScriptableObject
	{
		/// <summary>
		/// One dialog screen of the plot point.
		/// </summary>
		[Serializable]
		public class DialogScreen
		{
			[SerializeField]
			private List<PlotPointAction> _actions = new List<PlotPointAction>();
			[SerializeField]
			private LocalizableString _speakerName;
			[SerializeField]
			private LocalizableString _text;

			public IEnumerable<PlotPointAction> actions
			{
				get { return _actions; }
			}

			/// <summary>
			/// Empty when no speaker is set.
			/// </summary>
			public string speakerName
			{
				get { return IsSet(_speakerName) ? _speakerName.GetLocalized() : string.Empty; }
			}

			public string text
			{
				get { return IsSet(_text) ? _text.GetLocalized() : string.Empty; }
			}

			/// <summary>
			/// A screen without text only runs its actions and does not wait for a tap.
			/// </summary>
			public bool hasText
			{
				get { return IsSet(_text); }
			}

			private static bool IsSet(LocalizableString localizableString)
			{
				return localizableString != null && !string.IsNullOrEmpty(localizableString.guid);
			}
		}

		[SerializeField, Tooltip("Number of the plot point, reported with each dialog screen viewed.")]
		private int _plotPointNumber;

		[SerializeField]
		private List<DialogScreen> _dialogScreens = new List<DialogScreen>();

		public int plotPointNumber
		{
			get { return _plotPointNumber; }
		}

		public IList<DialogScreen> dialogScreens
		{
			get { return _dialogScreens; }
		}

		/// <summary>
		/// Number of screens that show text, i.e. the dialog screens the player views.
		/// </summary>
		public int textScreenCount
		{
			get { return _dialogScreens.FindAll(screen => screen.hasText).Count; }
		}
	}
}
