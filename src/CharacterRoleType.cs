/*
 * Enumerates the two character roles; by declaration order, BusinessModifier is 0 and Repeater is
 * 1.
 */
using UnityEngine;
using UnityEngine.UI;

public enum CharacterRoleType
{
    BusinessModifier,
    
    Repeater,

}
