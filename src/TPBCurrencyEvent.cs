/// <summary>
/// An analytics event named "currency" that adds no data of its own beyond what the base class
/// writes.
/// </summary>
public class TPBCurrencyEvent : TPBMentorEvent
{
    public TPBCurrencyEvent( ) : base( "currency" ) { }
}
