/*
 * Base for dialogs that present a Promo and react to its purchase. Subclasses fill the UI in Setup
 * and handle purchase success or failure. ShowCrateDialog opens the crate dialog, reports it
 * through onPromoPurchased and then closes this dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

/// <summary>
/// Base class for <see cref="Promo"/> dialog 
/// </summary>
public abstract class PromoDialog : DialogBase
{
	/// <summary>
	/// An optional listener, called with the crate dialog once it is shown after a purchase.
	/// </summary>
	public Action<ICrateDialog> onPromoPurchased;

    public abstract void Setup( Promo promo );

    #region Protected Methods

    protected abstract void OnPurchaseComplete( Product product );
    protected abstract void OnPurchaseFailed( Product product, PurchaseError purchaseError );

    protected virtual void ShowCrateDialog( PromoData promoData, List<CrateItemDataBase> crateData, string sourceForMentor, string subsourceForMentor, string itemTypeForMentor, string itemNameForMentor, UserData.Content contentMode )
	{
		// The callback runs when PromoService provides the crate dialog. It notifies the listener
		// first and then closes this promo dialog.
		PromoService.instance.ShowCrateDialogAsync( promoData, crateData, sourceForMentor, subsourceForMentor, itemTypeForMentor, itemNameForMentor, ( CrateDialog crateDialog)=>{
			if( onPromoPurchased != null )
			{
				onPromoPurchased( crateDialog );
			}

			Close();
		}, contentMode);        
	}

    #endregion Protected Methods
}
