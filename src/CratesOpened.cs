using SoltaVex.GenericStore;

/// <summary>
/// How many crates of each type were opened since the goal progress was last reset, stored under
/// the crate type's name.
/// </summary>
public class CratesOpened : GSObject
{
    public int GetAmount(CrateType crateType)
    {
        return GetProperty(0, crateType.ToString());
    }

    public void Add(CrateType crateType, int amount = 1)
    {
        SetProperty(GetAmount(crateType) + amount, crateType.ToString());
    }

    public void Reset()
    {
        foreach (CrateType crateType in System.Enum.GetValues(typeof(CrateType)))
        {
            SetProperty(0, crateType.ToString());
        }
    }
}
