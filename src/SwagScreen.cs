/*
 * Screen that lists the character slots among its children. It refreshes every slot and the "owned
 * / total" text on initialization and on each entry. It can scroll horizontally to a given
 * character's slot and play that slot's unlock fade.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SwagScreen : ScreenBase
{
    [SerializeField]
    private ScrollRect _scrollView;
    [SerializeField]
    private TextMeshProUGUI _progressText;

    public override void Initialize()
    {
      this.UpdateCharacterSlots();
    }

    public override void OnScreenEnter()
    {
      base.OnScreenEnter();
      this.UpdateCharacterSlots();
    }

    private void UpdateCharacterSlots()
    {
      CharacterSlot[] componentsInChildren = this.GetComponentsInChildren<CharacterSlot>();
      for (int index = 0; index < componentsInChildren.Length; ++index)
        componentsInChildren[index].UpdateCharacterImage();
      // The total is the number of slots found in the hierarchy, not a count taken from data. The
      // owned figure comes from the user's character count.
      this._progressText.text = string.Format("Characters Owned: {0}/{1}", (object) UserData.current.characterCount, (object) componentsInChildren.Length);
    }

    public void ShowCharacterUnlock(CharacterData characterData, System.Action onComplete = null)
    {
      CharacterSlot slotFromCharacterData = this.GetCharacterSlotFromCharacterData(characterData);
      // If no slot matches the character, nothing happens and `onComplete` is never called.
      if ((UnityEngine.Object) slotFromCharacterData != (UnityEngine.Object) null)
      {
        this.SnapTo(slotFromCharacterData.GetComponent<RectTransform>());
        slotFromCharacterData.ShowCharacterUnlock(onComplete);
      }
    }

    private void SnapTo(RectTransform target)
    {
      // Canvases are forced to update first, so the layout positions read below are current for
      // this frame.
      Canvas.ForceUpdateCanvases();
      // Subtracts the target's position from the content's position, both in the scroll view's
      // local space. Placing the content at that offset brings the target to the view's origin.
      // The y component is zeroed, so only horizontal scrolling happens.
      Vector2 vector2 = (Vector2) ((Component) this._scrollView).transform.InverseTransformPoint(this._scrollView.content.position) - (Vector2)((Component) this._scrollView).transform.InverseTransformPoint(target.position);
      vector2.y = 0.0f;
      this._scrollView.content.anchoredPosition = vector2;
    }

    public void HandleCharacterPressed(CharacterSlot characterSlot)
    {
    }

    private CharacterSlot GetCharacterSlotFromCharacterData(CharacterData characterData)
    {
      CharacterSlot[] componentsInChildren = this.GetComponentsInChildren<CharacterSlot>();
      for (int index = 0; index < componentsInChildren.Length; ++index)
      {
        // Matches by asset reference, so the first slot whose character asset is the same object
        // is returned.
        if ((UnityEngine.Object) componentsInChildren[index].characterData == (UnityEngine.Object) characterData)
          return componentsInChildren[index];
      }
      return (CharacterSlot) null;
    }
}
