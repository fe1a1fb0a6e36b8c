using System;
using SoltaVex.GenericStore;

/// <summary>
/// The saved state every business shares: which business asset it is (by asset name), whether the
/// player bought it, whether it is built this season and its customer level.
/// </summary>
public abstract class BusinessBase : GSObject
{
    protected const string DATA_NAME_KEY = "dataName";
    protected const string PURCHASED_KEY = "purchased";
    protected const string IS_BUILT_KEY = "isBuilt";
    protected const string LEVEL_KEY = "level";

    [NonSerialized]
    private BusinessData _businessDataCache;

    /// <summary>
    /// Raised once, when the player first buys the business.
    /// </summary>
    public event Action<BusinessBase> onPurchased;

    protected BusinessBase()
    {
    }

    protected BusinessBase(BusinessData businessData)
    {
        _businessDataCache = businessData;
        dataName = businessData.name;
    }

    public string dataName
    {
        get { return GetProperty<string>(string.Empty, DATA_NAME_KEY); }
        protected set { SetProperty(value, DATA_NAME_KEY); }
    }

    /// <summary>
    /// Looked up by asset name once the data lists are loaded, then kept.
    /// </summary>
    public BusinessData businessDataBase
    {
        get
        {
            if (_businessDataCache == null && !string.IsNullOrEmpty(dataName))
            {
                _businessDataCache = DataManager.instance.GetDataFromAssetName<BusinessData>(UpgradeableType.Business, dataName);
            }
            return _businessDataCache;
        }
    }

    public bool purchased
    {
        get { return GetProperty(false, PURCHASED_KEY); }
        protected set { SetProperty(value, PURCHASED_KEY); }
    }

    public bool isBuilt
    {
        get { return GetProperty(false, IS_BUILT_KEY); }
        protected set { SetProperty(value, IS_BUILT_KEY); }
    }

    /// <summary>
    /// Customer level; 0 until the business is built.
    /// </summary>
    public int level
    {
        get { return GetProperty(0, LEVEL_KEY); }
        protected set { SetProperty(value, LEVEL_KEY); }
    }

    protected void InvokeOnPurchased()
    {
        if (onPurchased != null)
        {
            onPurchased(this);
        }
    }
}
