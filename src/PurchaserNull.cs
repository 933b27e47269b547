/*
 * Implements IPurchaser with no store behind it: every action does nothing and IsInitialized stays
 * false, yet every product reports available and purchased, and all three text lookups return the
 * same fixed zero-price text.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public class PurchaserNull : IPurchaser
{
	public override void Init (List<PurchaseManager.Product> products, InitCompleteDelegate InitCompleteHandler)
	{
	}

	public override bool IsInitialized ()
	{
		return false;
	}

	public override void PurchaseProduct (string productId)
	{
	}

	public override bool IsAvailable(string productId)
	{
		return true;
	}

	/// <summary>
	/// Overrides the PlayerPrefs check, so saved flags are ignored and everything counts as owned.
	/// </summary>
	public override bool IsPurchased(string productId)
	{
		return true;
	}

		
	public override string GetLocalizedPrice(string productId)
	{
		return "$0.00";
	}
	

	public override string GetLocalizedTitle(string productId)
	{
		return ("$0.00");
	}
	


	public override string GetLocalizedDescription(string productId)
	{
		return ("$0.00");
	}
	

	public override void RestorePurchases()
	{
	}

	public override void SetPurchaseCompleteHandler(PurchaseCompleteDelegate PurchaseCompleteHandler)
	{
	}
}
