using System.Collections;

namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// Stands for the player before (or without) a loaded user: the device id at level 0.
    /// </summary>
    public class MinimalMentorUser : IMentorUserData
    {
        public Hashtable GetUserStats()
        {
            Hashtable stats = new Hashtable();
            string id = SoltaVex.GenericStore.GenericStore.instance.uid;
            if (string.IsNullOrEmpty(id))
                id = SoltaVex.Services.PlayerID.PlayerID.GetPlayerID();
            stats["id"] = id ?? string.Empty;
            stats["level"] = 0;
            return stats;
        }
    }
}
