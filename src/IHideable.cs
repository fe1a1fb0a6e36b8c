/// <summary>
/// Lets an object be hidden and shown, and reports its current state through isHidden.
/// </summary>
public interface IHideable
{
    bool isHidden { get; }
    void Hide();
    void Show();
}
