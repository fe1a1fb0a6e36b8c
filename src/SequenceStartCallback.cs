using System;

/// <summary>
/// One step queued on SequenceService. It is started with the action that ends it; the next step
/// starts only once that action has been called.
/// </summary>
public delegate void SequenceStartCallback(Action onSequenceEnd);
