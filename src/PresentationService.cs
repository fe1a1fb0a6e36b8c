/// <summary>
/// Runs the item presentation overlay as a singleton service found in the scene:
/// TriggerManualPresentation hands a title and description to ItemPresentationController, and
/// IResettable.Reset drops the cached instance.
/// </summary>
public class PresentationService: ServiceBase, IResettable
{
    private static PresentationService _instance;

    public static PresentationService instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PresentationService>();
                _instance.RegisterForReset();
            }

            return _instance;
        }
    }

    #region IResettable implementation

    void IResettable.Reset()
    {
        _instance = null;
    }

    #endregion


    /// <summary>
    /// Nothing needs preparing; presentations are only passed on when requested.
    /// </summary>
    public override void Initialize()
    {

    }

    public void TriggerManualPresentation(string title, string description)
    {
        ItemPresentationController.instance.AddPresentation(title, description);
    }
}
