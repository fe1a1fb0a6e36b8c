using UnityEngine;

/// <summary>
/// Marks a card shown on the store screen (a trunk, liquor, hash coin or time skip card), the
/// handle the store screen gives out for it.
/// </summary>
public class StoreCard : MonoBehaviour
{
}
