/// <summary>
/// A card display tied to one upgradeable, with a Setup overload that also takes a progress display
/// mode.
/// </summary>
public interface IStoreCardDisplay : ICardDisplay, ICardPressedHandler<IUpgradeable>
{
    IUpgradeable upgradeable { get; }

    void Setup(IProgressData progressData, CardProgressDisplayMode progressDisplayMode);
}
