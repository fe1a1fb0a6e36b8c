using System;

/// <summary>
/// A card that reports a press with its item to a listener.
/// </summary>
public interface ICardPressedHandler<T>
{
    void SetCardPressedListener(Action<T> onCardPressed);
    void HandleCardPressed();
}
