/*
 * Simulates a character upgrade, logging the target level (current plus one) before calling
 * Upgrade.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public static class SimulatedCharacter
    {
        public static void Upgrade(Character character)
        {
            ReportBuilder.instance.AddEntry("UPGRADE character " + character.GetDisplayName() + " to " + (character.level + 1));
            character.Upgrade(false);
        }
    }
}
