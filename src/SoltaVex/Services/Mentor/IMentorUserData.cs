using System.Collections;

namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// The player as the analytics report him: GetUserStats must hold "id" and "level".
    /// </summary>
    public interface IMentorUserData
    {
        Hashtable GetUserStats();
    }
}
