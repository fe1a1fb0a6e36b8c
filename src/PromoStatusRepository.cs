/*
 * Records a state and generated and activated times for each promo reference name, persisted as a
 * list of PromoStatus objects. A dictionary keyed by reference name mirrors that list for lookups.
 * AfterLoad fills it from the loaded list, UpdatePromo adds to both when a promo is first seen,
 * and Clean empties both. The getters return DateTime.MinValue or PromoRepoState.DEFAULT for
 * unknown promos, and the setters create entries on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.GenericStore;

[Serializable]
public class PromoStatusRepository : GSObject
{
	[Serializable]
	public class PromoStatus : GSObject
	{
		public PromoStatus(string referenceName, PromoRepoState state)
		{
			this.referenceName = referenceName;
			this.state = state;
        }

        public PromoStatus()
        {
        }

        public string referenceName
        {
            get { return GetProperty(string.Empty, "referenceName"); }
            set { SetProperty(value, "referenceName"); }
        }

        public DateTime dateGenerated
        {
            get { return GetProperty(DateTime.MinValue, "dateGenerated"); }
            set { SetProperty(value, "dateGenerated"); }
        }

        public DateTime dateActivated
        {
            get { return GetProperty(DateTime.MinValue, "dateActivated"); }
            set { SetProperty(value, "dateActivated"); }
        }

        public PromoRepoState state
        {
            get 
            { 
                // The enum is stored as an int and cast back on read, so an unset value reads as
                // 0.
                int tempState = GetProperty(0, "state");
                return (PromoRepoState)tempState;
            }
            set 
            { 
                int tempState = (int)value;
                SetProperty(tempState, "state");
            }
        }
	}

	// ################################################################
	// PRIVATE
	// ################################################################

	private const string PROMO_LIST_PROPERTY = "_promoList";
	/// <summary>
	/// This dictionary is not a stored property, so it starts empty on load and depends on
	/// AfterLoad to rebuild it from the list.
	/// </summary>
	private Dictionary<string, PromoStatus> _promoStateLookup = new Dictionary<string, PromoStatus>();
    private IEnumerable<PromoStatus> _promoList {
        get{ return GetEnumerableForListProperty<PromoStatus>(PROMO_LIST_PROPERTY); }
    }

    public override void AfterLoad ()
    {
        foreach (PromoStatus promoStatus in _promoList)
        {
            // Dictionary.Add throws ArgumentException if two stored entries share a reference
            // name, so names must be unique in the list.
            _promoStateLookup.Add(promoStatus.referenceName, promoStatus);
        }
    }

    public override void Clean ()
    {
        // The list and the dictionary are cleared together so the two stay in step.
        ClearListProperty (PROMO_LIST_PROPERTY);
        _promoStateLookup.Clear ();
    }
    // ################################################################
    // PUBLIC
    // ################################################################
    public DateTime GetPromoActivated(PromoData promoData)
    {
        PromoStatus promoStatus = null;
        _promoStateLookup.TryGetValue(promoData.referenceName, out promoStatus);
        if(promoStatus != null)
        {
            return promoStatus.dateActivated;
        }
        return DateTime.MinValue;
    }

    public DateTime GetPromoGenerated(PromoData promoData)
    {
        PromoStatus promoStatus = null;
        _promoStateLookup.TryGetValue(promoData.referenceName, out promoStatus);
        if(promoStatus != null)
        {
            return promoStatus.dateGenerated;
        }
        return DateTime.MinValue;
    }

    public void SetPromoActivated(PromoData promoData, DateTime activated)
    {
        // Creates the entry if needed, sets its state to ACTIVATED, then records the time;
        // dateGenerated is left as it was.
        PromoStatus promoStatus = UpdatePromo(promoData, PromoRepoState.ACTIVATED);
        promoStatus.dateActivated = activated;
    }

    public void SetPromoGenerated(PromoData promoData, DateTime generated)
    {
        // Creates the entry if needed, sets its state to NEW, then records the generation time;
        // dateActivated is left as it was.
        PromoStatus promoStatus = UpdatePromo(promoData, PromoRepoState.NEW);
        promoStatus.dateGenerated = generated;
    }

    public PromoRepoState GetPromoRepoState(PromoData promoData)
    {
        PromoStatus promoStatus = null;
        _promoStateLookup.TryGetValue(promoData.referenceName, out promoStatus);
        if(promoStatus != null)
        {
            return promoStatus.state;
        }
        return PromoRepoState.DEFAULT;
    }

    public PromoStatus UpdatePromo(PromoData promoData, PromoRepoState state)
    {
        PromoStatus existingPromoState = null;
        _promoStateLookup.TryGetValue(promoData.referenceName, out existingPromoState);
        // An existing entry only has its state replaced. A new entry is added to both the
        // dictionary and the stored list with the given state and default dates.
        if(existingPromoState != null)
        {
            existingPromoState.state = state;
        }
        else
        {
            existingPromoState = new PromoStatus(promoData.referenceName, state);
            _promoStateLookup.Add(promoData.referenceName, existingPromoState);
            AddItemToListProperty(existingPromoState, PROMO_LIST_PROPERTY);
        }
        return existingPromoState;
    }

    // For testing
    public void SimulateTime(TimeSpan span)
    {
        // Shifts each activation time back by the span, so a promo activated 10 minutes ago looks
        // 70 minutes old after a one-hour span. Unset MinValue dates are skipped, since
        // subtracting from DateTime.MinValue would throw. dateGenerated is not shifted.
        PromoStatus[] promoStateList = _promoList.ToArray();
        for(int i = 0; i < promoStateList.Count(); i++)
        {
            PromoStatus promoState = promoStateList[i];

            if(promoState.dateActivated != DateTime.MinValue)
                promoState.dateActivated -= span;
        }
    }
}
