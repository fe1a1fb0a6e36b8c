/*
 * Relays events: SubscribeTo hooks this instance's MakeFire onto another instance's event, so when
 * that instance fires, this one fires its own event too.
 */
using System;
namespace SoltaVex.RalleTo.DangerousNastyPieceOfDirt
{
    public class AGuy : ISubscribableGuy
    {
        public event Action OnEventRealized;

        public void SubscribeTo(ISubscribableGuy someGuy)
        {
            someGuy.OnEventRealized += MakeFire;
        }
        
        public void MakeFire()
        {
            if(OnEventRealized != null)
            {
                OnEventRealized();
            }
        }
    }
}
