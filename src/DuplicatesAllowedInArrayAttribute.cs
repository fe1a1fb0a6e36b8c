/*
 * Marker attribute with no members that can be placed on serialized fields.
 */
using UnityEngine;


public class DuplicatesAllowedInArrayAttribute : PropertyAttribute
{
}
