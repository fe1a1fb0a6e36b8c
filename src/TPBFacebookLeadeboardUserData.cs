/// <summary>
/// Read-only snapshot of a leaderboard user's season index, app ID and optional event summary. The
/// three-argument constructor chains to the two-argument one and then sets the summary, so
/// HasEventData is true only when a non-null summary was given. The == and != operators use the
/// struct's default ValueType.Equals, which compares all four fields.
/// </summary>
public struct TPBFacebookLeadeboardUserData
{
    private EventSummaryState _eventSummaryState;
    private int _seasonIndex;
    private string _appId;
    private bool _hasEventData;

    public TPBFacebookLeadeboardUserData(EventSummaryState eventSummaryState,
        int seasonIndex,
        string appId) : this(seasonIndex, appId)
    {
        _eventSummaryState = eventSummaryState;
        _hasEventData = _eventSummaryState != null;
    }

    public TPBFacebookLeadeboardUserData(int seasonIndex, string appId)
    {
        _eventSummaryState = null;
        _seasonIndex = seasonIndex;
        _appId = appId;
        _hasEventData = false;
    }

    public EventSummaryState eventSummaryState {
        get {return _eventSummaryState;}
    }

    public int seasonIndex {
        get {return _seasonIndex;}
    }

    public string appId {
        get {return _appId; }
    }

    public bool HasEventData() {
        return _hasEventData;
    }

    public static bool operator ==(TPBFacebookLeadeboardUserData op1, TPBFacebookLeadeboardUserData op2)
    {
        return op1.Equals(op2);
    }

    public static bool operator !=(TPBFacebookLeadeboardUserData op1, TPBFacebookLeadeboardUserData op2)
    {
        return !op1.Equals(op2);
    }
}
