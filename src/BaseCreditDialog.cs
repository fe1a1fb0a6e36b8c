/*
 * Abstract dialog contract for showing a set of credits together with a message.
 */
using System.Collections.Generic;

public abstract class BaseCreditDialog : DialogBase
{
    public abstract void Show(IEnumerable<Credit> credits, string message);
}
