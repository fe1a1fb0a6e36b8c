/// <summary>
/// A component told by DimScreen before its object is copied above the dim and after the copy is
/// removed again.
/// </summary>
public interface IDuplicationListener
{
    void OnBeforeDuplicate();
    void OnAfterDuplicate();
}
