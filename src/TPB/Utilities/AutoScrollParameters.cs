/*
 * Read-only bundle of an AutoScrollAlignment and the lockOnStart and unlockOnEnd flags, which are
 * set only through the constructor.
 */
namespace TPB.Utilities
{
	public struct AutoScrollParameters
	{
		public AutoScrollAlignment alignment { get; private set; }

		public bool lockOnStart { get; private set; }

		public bool unlockOnEnd { get; private set; }

		public AutoScrollParameters(AutoScrollAlignment alignment, bool lockOnStart, bool unlockOnEnd)
		{
			this = new AutoScrollParameters();
			this.alignment = alignment;
			this.lockOnStart = lockOnStart;
			this.unlockOnEnd = unlockOnEnd;
		}
	}
}
