/// <summary>
/// The influence kinds by the names the costume upgrade dialog uses.
/// </summary>
public static class BusinessInfluenceType
{
    public const BusinessInfluence Tap = BusinessInfluence.TapPower;
}
