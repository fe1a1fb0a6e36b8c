/*
 * Keeps the map's main-character containers found under one parent object and lets callers query
 * and drive them: setup, cleanup, trade bubbles and sparkles. A single container flagged isCory
 * gets its own show and hide logic through GetCory, UpdateCory and ShowCory. Setup must run first
 * to fill the list. Every other method simply loops over that list and returns nothing or null
 * when it is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class MainCharacterPanel : MonoBehaviour
{
    [SerializeField] private GameObject _characterContainer;
    
    [SerializeField] private RectTransform _tapPowerUpgradeTransform;
    public RectTransform tapPowerUpgradeTransform { get { return _tapPowerUpgradeTransform; } }

    /// <summary>
    /// While true, ShowCory skips both hide animations. Showing is still allowed.
    /// </summary>
    public bool blockCoryHide = false;

    private MapScreen _mapScreen;
    
    private List<MapMainCharacterContainer> _characterList = new List<MapMainCharacterContainer>();

    /// <summary>
    /// Rebuilds the list from the container's direct children in hierarchy order, skipping children
    /// that lack a MapMainCharacterContainer component.
    /// </summary>
    public void Setup(MapScreen mapScreen)
    {
        _mapScreen = mapScreen;

        if (_characterList != null && _characterList.Count > 0)
        {
            _characterList.Clear();
        }

        for (int i = 0; i < _characterContainer.transform.childCount; ++i)
        {
            Transform child = _characterContainer.transform.GetChild(i);

            if (child != null && child.GetComponent<MapMainCharacterContainer>() != null)
            {
                AddCharacter(child.GetComponent<MapMainCharacterContainer>());
            }
        }
    }

    /// <summary>
    /// Duplicates are keyed on characterData, so a later child with the same data as an earlier one
    /// is not added.
    /// </summary>
    public void AddCharacter(MapMainCharacterContainer mapCharacter)
    {
        if(GetCharacter(mapCharacter.characterData) == null)
        {
            _characterList.Add(mapCharacter);
        }
    }
    
    public MapMainCharacterContainer GetCharacter(CharacterData characterData)
    {
        for (int i = 0; i < _characterList.Count; i++)
        {
            MapMainCharacterContainer mapMainCharacterContainer = _characterList[i];

            if(mapMainCharacterContainer.characterData == characterData)
            {
                return mapMainCharacterContainer;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Returns the first container flagged isCory, or null if there is none.
    /// </summary>
    public MapMainCharacterContainer GetCory()
    {
        for (int i = 0; i < _characterList.Count; i++)
        {
            MapMainCharacterContainer mapMainCharacterContainer = _characterList[i];

            if (mapMainCharacterContainer.isCory)
            {
                return mapMainCharacterContainer;
            }
        }

        return null;
    }

    /// <summary>
    /// UpdateCory runs after every container is set up, so its visibility decision sees initialised
    /// characters.
    /// </summary>
    public void SetupCharacters()
    {
        for (int i = 0; i < _characterList.Count; i++)
        {
            MapMainCharacterContainer mapMainCharacterContainer = _characterList[i];
            mapMainCharacterContainer.Setup();
        }
        UpdateCory();
    }

    public void CleanupCharacters()
    {
        for (int i = 0; i < _characterList.Count; i++)
        {
            MapMainCharacterContainer mapMainCharacterContainer = _characterList[i];
            mapMainCharacterContainer.Cleanup();
        }
    }

    /// <summary>
    /// The character is shown only when it has a container with data, is unlocked for the user, and
    /// CoryManager exists reporting zero or fewer automated businesses. Every other case hides it.
    /// Unlike ShowCory, useFade defaults to false here, so the hide is instant.
    /// </summary>
    public void UpdateCory(bool useFade = false)
    {
        bool showCory = false;

        MapMainCharacterContainer mapCory = GetCory();
        if (mapCory != null && mapCory.characterData != null)
        {
            if (UserData.current.IsUnlocked(UpgradeableType.Character, mapCory.characterData, null))
            {
                if(CoryManager.instance != null && CoryManager.instance.NumberOfAutomatedBusinesses() <= 0)
                {
                    showCory = true;
                }
            }
        }

        ShowCory(showCory, useFade);
    }

    /// <summary>
    /// Showing fires "Idle". Hiding fires "Fade" when useFade is true and "Hidden" otherwise, and
    /// blockCoryHide suppresses both hide triggers.
    /// </summary>
    public void ShowCory(bool show, bool useFade = true)
    {
        MapMainCharacterContainer mapCory = GetCory();

        if (mapCory != null)
        {
            if (!show && useFade)
            {
                if (!blockCoryHide)
                {
                    mapCory.mapCharacter.GetComponent<Animator>().SetTrigger("Fade");
                }
            }
            else if (show)
            {
                mapCory.mapCharacter.GetComponent<Animator>().SetTrigger("Idle");
            }
            else
            {
                if (!blockCoryHide)
                {
                    mapCory.mapCharacter.GetComponent<Animator>().SetTrigger("Hidden");
                }
            }
        }
    }

    public void RefreshCharacterTrades()
    {
        for (int i = 0; i < _characterList.Count; i++)
        {
            MapMainCharacterContainer mapMainCharacterContainer = _characterList[i];
            mapMainCharacterContainer.RefreshTrade();
        }
    }
    
    public bool ContainsCharacter(CharacterData characterData)
    {
        if(GetCharacter(characterData) != null)
        {
            return true;
        }

        return false;
    }

    public bool IsCoryData(CharacterData characterData)
    {
        MapMainCharacterContainer mapCory = GetCory();
        if(mapCory != null && characterData == mapCory.characterData)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sparkles every container whose data matches. Because AddCharacter removes duplicates, that
    /// is at most one container for lists built by Setup.
    /// </summary>
    public void RevealCharacter (CharacterData characterData)
    {
        for (int i = 0; i < _characterList.Count; i++)
        {
            MapMainCharacterContainer mapMainCharacterContainer = _characterList[i];
            if (mapMainCharacterContainer.characterData == characterData)
            {
                mapMainCharacterContainer.ShowSparkle();
            }
        }
    }

    /// <summary>
    /// Returns the panel's own list rather than a copy, so changes made by callers alter the
    /// panel's state.
    /// </summary>
    public List<MapMainCharacterContainer> GetCharacterList()
    {
        return _characterList;
    }

    public void ShowTradeBubbles(bool show)
    {
        if(show)
        {
            for (int i = 0; i < _characterList.Count; i++)
            {
                MapMainCharacterContainer mapMainCharacterContainer = _characterList[i];
                mapMainCharacterContainer.ShowTrade(true);
            }
        }
        else
        {
            for (int i = 0; i < _characterList.Count; i++)
            {
                MapMainCharacterContainer mapMainCharacterContainer = _characterList[i];
                mapMainCharacterContainer.HideTrade(false);
            }
        }
    }
}
