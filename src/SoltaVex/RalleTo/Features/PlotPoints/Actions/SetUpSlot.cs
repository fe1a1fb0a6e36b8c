/*
 * Fills a named slot with a character's puppet. The puppet comes from a costume prefab when one is
 * set, and otherwise from the character data.
 */
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.Serialization;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
	[PlotPointListedAction]
	public class SetUpSlot : PlotPointAction
	{
		#region Variables
		[SerializeField, ContextSlot]
		private string _slotName;
		[SerializeField]
		private string _characterName;
		[SerializeField, CostumeReference, FormerlySerializedAs("_characterPrefabAssetReference")]
		private AssetReferencePrefab _costumeAssetReference;
		[SerializeField, WeakReference]
		private AssetReferenceCharacterData _characterDataAssetReference;
		[SerializeField]
		private bool _flip;
		#endregion

		#region Public Override Methods
		public override void PreviewPerform(IPlotPointDelegate plotPoint)
		{
			// A costume with a CostumeDisplay supplies its puppet prefab, and a costume without
			// one is used as it is. If neither reference is set, the slot is left untouched.
			if (_costumeAssetReference.asset != null)
			{
				GameObject costume = _costumeAssetReference.asset;
				CostumeDisplay display = _costumeAssetReference.asset.GetComponent<CostumeDisplay>();
				if (display != null)
				{
					plotPoint.SetUpSlot(_slotName, _characterName, display.puppetPrefab, _flip);
				}
				else
				{
					plotPoint.SetUpSlot(_slotName, _characterName, costume, _flip);
				}
			}
			else if (_characterDataAssetReference.asset != null)
			{
				plotPoint.SetUpSlot(_slotName, _characterName, _characterDataAssetReference.asset.puppetPrefab, _flip);
			}
		}
		#endregion
	}
}
