using UnityEngine;

/// <summary>
/// Builds the card object for a piece of data; GenerateCard&lt;TComponent&gt; hands back the card's
/// component of that type.
/// </summary>
public abstract class CardFactory<T> : ScriptableObject
{
    public abstract GameObject GenerateCard(T data);

    /// <summary>
    /// Null when no card could be built or it lacks the component.
    /// </summary>
    public TComponent GenerateCard<TComponent>(T data) where TComponent : Component
    {
        GameObject card = GenerateCard(data);
        return card != null ? card.GetComponent<TComponent>() : null;
    }
}
