/*
 * A list row that shows one character's name and level next to a toggle. Setup stores the
 * character and a swap callback and fills the texts, and the swap button reports the character
 * only while the toggle is on.
 */
#region Using Directives

using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;



#endregion



public class CharacterScreenListPanelItemSmall : MonoBehaviour {
    public Toggle toggle { get { return _toggle; } }

    [SerializeField]
	private TextMeshProUGUI _nameText;
	[SerializeField]
	private TextMeshProUGUI _levelText;
	[SerializeField]
	private TextMeshProUGUI _descriptionText;
	[SerializeField]
	private Toggle _toggle;

	private Action<Character> _swapSelectCallback;
    private Character _character;

    public void Setup(Character character, Action<Character> swapSelectCallback) {
		_swapSelectCallback = swapSelectCallback;
        _character = character;

		Refresh();
	}

	public void OnDestroy() {
		_swapSelectCallback = null;
		_character = null;
	}

	/// <summary>
	/// Setup must have run first, because this reads the stored character.
	/// </summary>
	public void Refresh() {
        _nameText.text = _character.characterData.displayName;
        _levelText.text = string.Format("Level {0}", _character.level);
        _descriptionText.text = "TEMP"; 
	}

	public void HandleSwapButtonPressed() {
		if (_toggle.isOn && _swapSelectCallback != null) {
			_swapSelectCallback.Invoke(_character);
		}
	}
}
