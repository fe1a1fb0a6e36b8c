using UnityEngine;

/// <summary>
/// Base of every card view (upgradeable, currency and crate cards): the component the card
/// factories hand out and card stacks hold. It knows which content (main park or event) it is
/// drawn for; None follows the user's current content.
/// </summary>
public class CardDisplayBase : MonoBehaviour
{
    protected UserData.Content _contentMode = UserData.Content.None;

    public virtual void Setup(UserData.Content contentMode)
    {
        _contentMode = contentMode;
    }
}
