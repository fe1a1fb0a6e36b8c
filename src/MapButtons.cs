/// <summary>
/// Buttons on a map panel a plot point can act on.
/// </summary>
public enum MapButtons
{
    AddCustomerButton,
    BuyBusinessButton,
    AutomateBusinessButton,
    CollectBubble
}
