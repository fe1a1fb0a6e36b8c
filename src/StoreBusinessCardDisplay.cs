/*
 * Store version of the business card. It exposes the business as an IUpgradeable and sends presses
 * to a single listener instead of running the base press behaviour.
 */
using UnityEngine;

public class StoreBusinessCardDisplay : BusinessCardDisplay, IStoreCardDisplay
{
    private IUpgradeable _upgradeable;

    public IUpgradeable upgradeable
    {
        get { return _upgradeable; }
    }

    public override void Setup(IProgressData progressData, CardProgressDisplayMode progressDisplayMode)
    {
        base.Setup(progressData, progressDisplayMode);
        // Copied after base.Setup, so it holds whatever _business contains once setup is done.
        _upgradeable = _business;
    }

    public override void Setup(IProgressData progressData)
    {
        // The one-argument form always uses the progress-bar mode.
        base.Setup(progressData, CardProgressDisplayMode.PROGRESS_BAR);
        _upgradeable = _business;
    }

    private System.Action<IUpgradeable> _onUpgradeableCardPressed;

    public void SetCardPressedListener(System.Action<IUpgradeable> onCardPressed)
    {
        // Replaces any earlier listener; passing null turns presses off.
        _onUpgradeableCardPressed = onCardPressed;
    }

    public override void HandleCardPressed()
    {
        if (_onUpgradeableCardPressed != null)
        {
            _onUpgradeableCardPressed(_business);
        }
    }
}
