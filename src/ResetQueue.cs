/*
 * Keeps a static list of objects to reset and resets them in an order that respects their declared
 * dependencies. Objects register through the extension methods, and duplicate registrations are
 * ignored. RunResetSteps sorts the list, calls Reset on each entry and empties the list, so
 * objects must register again to be reset again. A Reset that throws is logged and does not stop
 * the rest.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class IResettableExtensions
{
    public static void RegisterForReset(this IResettable self)
    {
        ResetQueue.QueueResettable(self);
    }

    /// <summary>
    /// Each function is called when the queue is sorted, not at registration, so it can return an
    /// object created later.
    /// </summary>
    public static void RegisterForReset(this IResettable self, params Func<IResettable>[] resetAfter)
    {
        ResetQueue.QueueResettable(self, resetAfter);
    }
}

public class ResetQueue
{
    private class QueuedReset
    {
        public List<Func<IResettable>> resetAfter;
        public IResettable resetTarget;
        public string resetDebugName;

        /// <summary>
        /// Calls every dependency function on each check and compares the results by reference to
        /// the given object.
        /// </summary>
        public bool ShouldResetAfter(IResettable resettable)
        {
            foreach(Func<IResettable> resettableBefore in resetAfter)
            {
                if(resettableBefore() == resettable)
                {
                    return true;
                }
            }
            return false;
        }
    }

    private static List<QueuedReset> _resetSteps = new List<QueuedReset>();

    public static void QueueResettable(IResettable resettable, params Func<IResettable>[] resetAfter)
    {
        if(resettable == null)
        {
            Debug.LogError("Cannot queue null resettable.");
            return;
        }

        // A second registration of the same object is dropped, including any new dependencies it
        // carries.
        if(_resetSteps.FindIndex(step => step.resetTarget == resettable) != -1)
        {
            return;
        }

        QueuedReset reset = new QueuedReset
        {
            resetAfter = new List<Func<IResettable>>(resetAfter),
            resetTarget = resettable,
            resetDebugName = resettable.GetType().Name,
        };
        _resetSteps.Add(reset);
    }
    
    public static void QueueResettable(IResettable resettable)
    {
        QueueResettable(resettable, new Func<IResettable>[0]);
    }

    /// <summary>
    /// Removes each step before running it, so a Reset that queues itself lands in the list still
    /// being drained.
    /// </summary>
    public static void RunResetSteps()
    {
        SortResettables();
        while(_resetSteps.Count > 0)
        {
            QueuedReset resetStep = _resetSteps[0];
            _resetSteps.RemoveAt(0);
            try
            {
                Debug.Log("Resetting " + resetStep.resetDebugName);
                resetStep.resetTarget.Reset();
            }
            catch(Exception exception)
            {
                UnityEngine.Debug.LogException(exception);
                Debug.Log(resetStep.resetDebugName + " couldn't be reset.");
            }
        }
    }

    /// <summary>
    /// Makes one pass over the list. For example, if A depends on B and A was queued first, A goes
    /// in first, then B is inserted before it, giving B, A.
    /// </summary>
    private static void SortResettables()
    {
        // Simple O(n^2) insertion sort; the queue usually holds a few tens of elements at most.
        List<QueuedReset> sortedSteps = new List<QueuedReset>();
        foreach(QueuedReset addingStep in _resetSteps)
        {
            int indexForInsertion = sortedSteps.FindIndex(sortedStep => sortedStep.ShouldResetAfter(addingStep.resetTarget));
            int indexForPostReset = sortedSteps.FindLastIndex(sortedStep => addingStep.ShouldResetAfter(sortedStep.resetTarget));

            if(indexForInsertion != -1)
            {
                // We've found at least one element that should be reset after this, maintaining order.
                sortedSteps.Insert(indexForInsertion, addingStep);
            }
            else if(indexForPostReset != -1)
            {
                // Nothing needs to be reset after this, so place it right after the last step it depends on.
                sortedSteps.Insert(indexForPostReset + 1, addingStep);
            }
            else
            {
                sortedSteps.Add(addingStep);
            }
        }
        _resetSteps = sortedSteps;
    }
}
