using System;
using SoltaVex.GenericStore;

/// <summary>
/// Remembers which global promo campaign the stored promo states belong to, so a response from a
/// new campaign can be told apart from the one already seen.
/// </summary>
public class GlobalPromoCampaignStatus : GSObject
{
    public int promoId
    {
        get { return GetProperty(-1, "promoId"); }
        set { SetProperty(value, "promoId"); }
    }

    public string title
    {
        get { return GetProperty(string.Empty, "title"); }
        set { SetProperty(value, "title"); }
    }

    public DateTime dateStart
    {
        get { return GetProperty(DateTime.MinValue, "dateStart"); }
        set { SetProperty(value, "dateStart"); }
    }

    public DateTime dateEnd
    {
        get { return GetProperty(DateTime.MinValue, "dateEnd"); }
        set { SetProperty(value, "dateEnd"); }
    }

    public bool Matches(GlobalPromoResponse response)
    {
        return response != null
            && promoId == response.promoId
            && title == (response.title ?? string.Empty)
            && dateStart == response.dateStart
            && dateEnd == response.dateEnd;
    }

    public void SetSatus(GlobalPromoResponse response)
    {
        promoId = response.promoId;
        title = response.title ?? string.Empty;
        dateStart = response.dateStart;
        dateEnd = response.dateEnd;
    }
}
