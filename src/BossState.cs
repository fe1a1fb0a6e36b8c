using SoltaVex.GenericStore;

/// <summary>
/// Saved state of the boss events of older saves. It is only carried in the legacy save format
/// (UserDataLegacy.bossState) and is not converted into the current progress data.
/// </summary>
public class BossState : GSObject
{
}
