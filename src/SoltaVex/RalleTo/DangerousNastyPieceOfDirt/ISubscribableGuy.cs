/*
 * Declares a contract for objects that raise the parameterless OnEventRealized event.
 */
using System;
namespace SoltaVex.RalleTo.DangerousNastyPieceOfDirt
{
    public interface ISubscribableGuy
    {
        event Action OnEventRealized;
    }
}
