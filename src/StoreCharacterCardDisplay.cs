/*
 * Store version of the character card. It exposes the character as an IUpgradeable, leaves the
 * affordable and new badge setters empty, and sends presses only to the listener set through
 * SetCardPressedListener.
 */
using UnityEngine;

public class StoreCharacterCardDisplay : CharacterCardDisplay, IStoreCardDisplay
{
    private IUpgradeable _upgradeable;
    public IUpgradeable upgradeable
    {
        get { return _upgradeable; }
    }

    public override void Setup(IProgressData progressData)
    {
        base.Setup(progressData);
        // Copied after base setup, so it holds the character that setup left in _character.
        _upgradeable = _character;
    }

    public override void Setup(IProgressData progressData, CardProgressDisplayMode progressDisplayMode)
    {
        base.Setup(progressData, progressDisplayMode);
        _upgradeable = _character;
    }

    public override void SetAffordableNotificationState(bool state)
    {
    }

    public override void SetNewNotificationState(bool state)
    {
    }

    private System.Action<IUpgradeable> _onUpgradeableCardPressed;

    public void SetCardPressedListener(System.Action<IUpgradeable> onCardPressed)
    {
        // Only one listener is kept: a later call replaces it, and null makes presses do nothing.
        _onUpgradeableCardPressed = onCardPressed;
    }

    public override void HandleCardPressed()
    {
        if (_onUpgradeableCardPressed != null)
        {
            // The base press behaviour is not called.
            _onUpgradeableCardPressed(_character);
        }
    }
}
