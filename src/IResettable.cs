/// <summary>
/// An object that puts itself back to its first state when the game restarts. It is queued with
/// RegisterForReset (see ResetQueue) and reset by ResetQueue.RunResetSteps.
/// </summary>
public interface IResettable
{
    void Reset();
}
