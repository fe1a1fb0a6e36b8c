/// <summary>
/// Marks the main characters: the ones every player starts with, which the finale boss fight also
/// looks up by name. Every other character is None. Stored by value in assets, so never reorder members.
/// </summary>
public enum SpecialCharacter
{
    None,
    Julian,
    Ricky,
    Bubbles,
}
