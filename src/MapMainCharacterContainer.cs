/*
 * Wraps the MapCharacter found among its children and forwards lifecycle and trade calls to it.
 * When _isCory is set, the key and character data come from a fixed key lookup instead of the
 * child. Trade calls reach the child only when it is a MapTradeCharacter and are skipped
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapMainCharacterContainer : MonoBehaviour
{
	[SerializeField] private bool _isCory;
	[SerializeField] private Button _tradeBubble;

	[System.NonSerialized] private MapCharacter _mapCharacter;

	public bool isCory { get { return _isCory; } set { _isCory = value; } }
	public MapCharacter mapCharacter
	{
		get
		{
			if(_mapCharacter == null)
			{
				// The search repeats on each access until a child is found, then the result is
				// cached.
				_mapCharacter = GetComponentInChildren<MapCharacter>();
			}
			return _mapCharacter;
		}
	}
	public string mapSettingsCharacterKey
	{
		get
		{
			// Empty when the flag is off and no child character exists.
			string characterKey = string.Empty;
			if(isCory)
			{
				characterKey = "Cory";
			}
			else if(mapCharacter != null)
			{
				characterKey = mapCharacter.mapSettingsCharacterKey;
			}
			return characterKey;
		}
	}
	public CharacterData characterData
	{
		get
		{
			CharacterData characterData = null;
			if(isCory)
			{
				// Not cached: the configuration is queried on every access.
				AssetReferenceCharacterData characterAssetReference = DataManager.instance.mapConfigurationData.GetMapScreenCharacterForKey("Cory");
				if(characterAssetReference != null)
				{
					characterData = characterAssetReference.asset;
				}
			}
			else if(mapCharacter != null)
			{
				characterData = mapCharacter.characterData;
			}
			return characterData;
		}
	}

	public void Setup()
	{
		MapTradeCharacter tradeCharacter = mapCharacter as MapTradeCharacter;
		if(tradeCharacter != null)
		{
			// The trade bubble is handed over before the child's Setup runs.
			tradeCharacter.tradeBubble = _tradeBubble;
		}
		// Setup, Cleanup and ShowSparkle assume a child MapCharacter exists and call it without a
		// null check.
		mapCharacter.Setup();
	}
	public void Cleanup()
	{
		mapCharacter.Cleanup();
	}
	public void RefreshTrade()
	{
		MapTradeCharacter tradeCharacter = mapCharacter as MapTradeCharacter;
		if (tradeCharacter != null)
		{
			tradeCharacter.RefreshTrade();
		}
	}
	public void ShowSparkle()
	{
		mapCharacter.ShowSparkle();
	}
	public void ShowTrade(bool show)
	{
		MapTradeCharacter tradeCharacter = mapCharacter as MapTradeCharacter;
		if(tradeCharacter != null)
		{
			tradeCharacter.ShowTrade(show);
		}
	}
	public void HideTrade(bool clearTradeData)
	{
		MapTradeCharacter tradeCharacter = mapCharacter as MapTradeCharacter;
		if(tradeCharacter != null)
		{
			tradeCharacter.HideTrade(clearTradeData);
		}
	}
}
