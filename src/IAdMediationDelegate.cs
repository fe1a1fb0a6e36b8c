/// <summary>
/// Receives a rewarded video outcome: a source name, a reward with an error flag, or a failure
/// message.
/// </summary>
public interface IAdMediationDelegate
{
    string Source();
    void GiveVideoReward(bool hasError);
    void HandleVideoRewardFailed(string error);
}
