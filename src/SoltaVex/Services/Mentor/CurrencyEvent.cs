/*
 * Mentor event that passes "currency" to MentorEvent and adds nothing else.
 */
namespace SoltaVex.Services.Mentor
{
    public class CurrencyEvent : MentorEvent
    {
        public CurrencyEvent() : base("currency") { }
    }
}
