/*
 * Sets the contract each store back end implements: initialisation with a product list and
 * callback, purchasing, restoring, and localized price, title and description lookups. Ownership
 * is stored locally as a PlayerPrefs integer of 1 under the product id, written by SavePurchase
 * and read by the default IsPurchased.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using Stores;

public abstract class IPurchaser
{
	public delegate void InitCompleteDelegate(bool bStatus);

	public delegate void PurchaseCompleteDelegate(bool bStatus);

	protected PurchaseCompleteDelegate m_PurchaseCompleteHandler;
	protected InitCompleteDelegate m_InitCompleteHandler;

	public abstract void Init(List<PurchaseManager.Product> products, InitCompleteDelegate InitCompleteHandler);

	public abstract bool IsInitialized();

	public abstract void PurchaseProduct(string productId);

	public abstract bool IsAvailable(string productId);

	public virtual bool IsPurchased(string productId)
	{
		// A key never saved reads as 0, so unknown ids count as not purchased.
		return PlayerPrefs.GetInt(productId) == 1;
	}

	public abstract string GetLocalizedPrice(string productId);

	public abstract string GetLocalizedTitle(string productId);

	public abstract string GetLocalizedDescription(string productId);

	public void SavePurchase(string productid)
	{
		PlayerPrefs.SetInt(productid, 1);
	}

	public abstract void RestorePurchases();

	public abstract void SetPurchaseCompleteHandler(PurchaseCompleteDelegate PurchaseCompleteHandler);
}
