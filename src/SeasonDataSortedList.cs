/*
 * Asset that stores SeasonData entries in inspector order; the property hands out the serialized
 * list itself, so edits change the asset.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Seasons/Season Data Sorted List")]
public class SeasonDataSortedList : ScriptableObject
{
	#region Exposed-To-Inspector Fields

	[SerializeField]
	private List<SeasonData> _seasonData = new List<SeasonData>();

	#endregion Exposed-To-Inspector Fields

	#region Public Properties

	public List<SeasonData> SeasonData
	{
		get { return _seasonData; }
	}

	#endregion Public Properties
}
