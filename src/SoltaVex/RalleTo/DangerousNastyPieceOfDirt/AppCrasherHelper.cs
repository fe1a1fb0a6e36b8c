/*
 * Static helpers that each raise a specific failure: integer division by zero, a call to a native
 * entry point bound through DllImport("__Internal"), unbounded recursion through a cycle of AGuy
 * events, a null dereference, and an endless loop of unmanaged allocations. Each Async variant is
 * a coroutine whose body runs its failure on the first MoveNext, before it reaches the yield.
 */
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;

namespace SoltaVex.RalleTo.DangerousNastyPieceOfDirt
{
    public class AppCrasherHelper
    {
        // Importing method example from Native iOS
        [DllImport("__Internal")]
        public static extern string getMissingFunction();

        public static void DivideByZero()
        {
            var bigNumber = 142323.5f;
            var zeroNumber = 0;
            // The cast applies before the division, so this is integer division (142323 / 0) and
            // throws DivideByZeroException; dividing the float would give infinity instead.
            var crash = (int)bigNumber / zeroNumber;
        }

        public static IEnumerator AsyncDivideByZero()
        {
            DivideByZero();
            yield return null;
        }  

        public static void UnlinkedNativeMethodCall()
        {                        
            getMissingFunction();// missing function - this function doesn't exist in our ios framework and should compile a crash
        }

        public static IEnumerator AsyncUnlinkedNativeMethodCall()
        {
            UnlinkedNativeMethodCall();
            yield return null;
        }

        public static void TweakedStackOverflow()
        {
            var a = new AGuy();
            var b = new AGuy();
            var c = new AGuy();
            
            // Forms the cycle c→a→b→c, so a.MakeFire calls b, then c, then a again with no end
            // until the stack overflows; a StackOverflowException cannot be caught in .NET.
            a.SubscribeTo(c);
            b.SubscribeTo(a);
            c.SubscribeTo(b);

            a.MakeFire();
        }

        public static IEnumerator AsyncTweakedStackOverflow()
        {
            TweakedStackOverflow();
            yield return null;
        }

        public static void NullReference()
        {
            GameObject nullObject = null;
            nullObject.SetActive(true);
        }

        public static IEnumerator AsyncNullReference()
        {
            NullReference();
            yield return null;
        }

        public static void MemoryLeak()
        {
            while(true)
            {
                // Each pass allocates 10240 bytes of unmanaged memory and never frees it, until
                // the allocation throws OutOfMemoryException or the process is terminated.
                Marshal.AllocHGlobal(10240);
            }
        }

        public static IEnumerator AsyncMemoryLeak()
        {
            MemoryLeak();
            yield return null;
        }
    }
}
