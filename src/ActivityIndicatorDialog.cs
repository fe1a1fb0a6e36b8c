/*
 * Declares an empty dialog type that adds nothing to DialogBase.
 */
using UnityEngine;

public class ActivityIndicatorDialog : DialogBase
{
}
