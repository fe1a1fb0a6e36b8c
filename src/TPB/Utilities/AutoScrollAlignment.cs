namespace TPB.Utilities
{
    /// <summary>
    /// Where an auto scroll brings its target: centred, to the minimum or maximum edge of the
    /// scroll area, or just far enough to be visible.
    /// </summary>
    public enum AutoScrollAlignment
    {
        TargetCentered,
        TargetAlongMininum,
        TargetAlongMaximum,
        TargetVisible
    }
}
