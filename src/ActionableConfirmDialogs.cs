/// <summary>
/// Dialogs whose confirm button a plot point can dim, highlight or point at.
/// </summary>
public enum ActionableConfirmDialogs
{
    UpgradeBusinessAutomation,
    PurchaseItemIAP
}
