/// <summary>
/// Sets up a non-interactable business card from progress data: finds the player's matching
/// business, fills the icon and the upper-cased name, then refreshes.
/// </summary>
public class EventRewardBusinessCardDisplay : NonInteractableBusinessCardDisplay
{
    public override void Setup(IProgressData progressData)
    {
        _businessData = progressData as BusinessData;
        _business = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, _businessData, null);

        _businessIcon.sprite = _businessData.GetDisplayIcon();
        _nameText.text = _businessData.displayName.ToUpper();
        Refresh();
    }
}
