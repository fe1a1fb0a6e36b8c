/*
 * Attaches the floating finger to one of three bottom HUD buttons. With no dim screen, it uses
 * HudManager's button. With a dim screen present, it asks DimScreen for the original button by
 * ScreenID instead. If no parent is resolved, the finger is not created.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Floating Finger/Bottom Hud Button")]
	public class ShowFingerOnBottomHudButton : FloatingFingerPlotPointAction
	{
		#region PRIVATE INSPECTOR FIELDS   

		[Header("Button")]
		[SerializeField]
		BottomHudButtons _bottomHudButton;

		/// <summary>
		/// This field is cached on the instance and not cleared per run, so an enum value outside
		/// the three cases reuses the parent from an earlier run.
		/// </summary>
		Transform _parentContainer;
		#endregion

		#region PUBLIC METHODS    

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			switch (_bottomHudButton)
			{
				case BottomHudButtons.BusinessUpgradeScreenButton:
					if (PlotPointDialog.dimScreen == null)
					{
						_parentContainer = HudManager.instance.businessScreenButton.transform;
					}
					else
					{
						var dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
						_parentContainer = dimScreenScript.GetOriginalBottomHudButtonPrefab(ScreenID.BusinessUpgrade).transform;
					}
					break;

				case BottomHudButtons.CharacterUpgradeScreenButton:
					if (PlotPointDialog.dimScreen == null)
					{
						_parentContainer = HudManager.instance.characterScreenButton.transform;
					}
					else
					{
						var dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
						_parentContainer = dimScreenScript.GetOriginalBottomHudButtonPrefab(ScreenID.Character).transform;
					}
					break;

				case BottomHudButtons.StoreScreenButton:
					if (PlotPointDialog.dimScreen == null)
					{
						_parentContainer = HudManager.instance.storeScreenButton.transform;
					}
					else
					{
						var dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
						_parentContainer = dimScreenScript.GetOriginalBottomHudButtonPrefab(ScreenID.Store).transform;
					}
					break;
			}

			// The bool cast uses UnityEngine.Object truthiness, so a destroyed transform counts as
			// missing, not only a null reference.
			if ((bool)_parentContainer)
			{
				var floatingFinger = FloatingFinger.GetOrCreateFloatingFinger();
				floatingFinger.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
			}
			yield break;
		}

		#endregion
	}

}
