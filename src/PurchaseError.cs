/*
 * Pairs a purchase failure category from the Type enum with a message; the constructor sets both,
 * and neither can change afterwards.
 */
using SoltaVex.Core;
using System;

public class PurchaseError
{
	public enum Type
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown,
		MaintenanceMode,
		ConnectionError,
	}

	public PurchaseError(Type type, string message)
	{
		this.type = type;
		this.message = message;
	}

	public Type type { get; private set; }
	public string message { get; private set; }
}
