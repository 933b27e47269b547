using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaserUnity : IPurchaser, IStoreListener
{
	/// <summary>
	/// These are static, so every PurchaserUnity instance shares one store connection.
	/// </summary>
	private static IStoreController m_StoreController = null;
	private static IExtensionProvider m_StoreExtensionProvider = null;

	/// <summary>
	/// Every eProductType needs an entry here, or the lookup in Init throws KeyNotFoundException.
	/// </summary>
	private static Dictionary<PurchaseManager.eProductType, ProductType> typeConvert
			= new Dictionary<PurchaseManager.eProductType, ProductType>
	          {
	              {  PurchaseManager.eProductType.eConsumable    , ProductType.Consumable    },
	              {  PurchaseManager.eProductType.eNonConsumable , ProductType.NonConsumable },
	              {  PurchaseManager.eProductType.eSubscription  , ProductType.Subscription  }
	          };

	public override void Init( List<PurchaseManager.Product> products, InitCompleteDelegate InitCompleteHandler )
	{
		// If we've already connected to Unity Purchasing, there is nothing more to do.
		if (IsInitialized())
		{
			// This returns before the new handler is stored, so a handler passed on a second Init
			// is never called.
			return;
		}

		m_InitCompleteHandler = InitCompleteHandler;

		// Create a builder, first passing in a suite of Unity provided stores.
		var builder = ConfigurationBuilder.Instance( StandardPurchasingModule.Instance() );

		// Add a product to sell / restore by way of its identifier, associating the general identifier
		// with its store-specific identifiers.
		foreach (var product in products)
		{
			// Products must be registered before Initialize; only these ids are found by WithID
			// later.
			builder.AddProduct(product.productId, typeConvert[product.productType]);
			Debug.Log("Adding: " + product.productId + " as " + typeConvert[product.productType]);
		}

		// Kick off the remainder of the set-up with an asynchrounous call, passing the configuration
		// and this class' instance. Expect a response either in OnInitialized or OnInitializeFailede.
		UnityPurchasing.Initialize(this, builder);
	}

	public override void SetPurchaseCompleteHandler(PurchaseCompleteDelegate PurchaseCompleteHandler )
	{
		m_PurchaseCompleteHandler = PurchaseCompleteHandler;
	}

	/// <summary>
	/// Failures found here are reported synchronously through the handler. A started purchase
	/// reports later through ProcessPurchase or OnPurchaseFailed.
	/// </summary>
	public override void PurchaseProduct( string productId )
	{
        if (IsInitialized())
		{
			// Expect a response either with ProcessPurchase or OnPurchaseFailed
			// asynchronously.
			var product = m_StoreController.products.WithID( productId );
			Debug.Log("Attempting to purchase: " + productId);

			if (product != null && product.availableToPurchase)
			{
				Debug.Log(String.Format("Purchasing product asychronously: '{0}'", product.definition.id));
				m_StoreController.InitiatePurchase(product);
			}
			else
			{
				if (m_PurchaseCompleteHandler != null)
				{
					m_PurchaseCompleteHandler(false); // Purchase failed
				}
				if (product == null)
				{
					Debug.Log("Product is null");
				}
				else
				{
					Debug.Log("Available to purchase:" + product.availableToPurchase);
					Debug.Log("definition:" + product.definition);
					Debug.Log("metadata:" + product.metadata);
				}
				Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}
		else
		{
			if (m_PurchaseCompleteHandler != null)
			{
				m_PurchaseCompleteHandler(false); // Purchase failed
			}
			Debug.Log("BuyProductID FAIL. Not initialized.");
		}
	}

	public override bool IsPurchased( string productId )
	{
		// If Purchasing has been initialized ...
		if (IsInitialized())
		{
			// ... look up the Product reference with the general product identifier and the Purchasing 
			// system's products collection.
			var product = m_StoreController.products.WithID( productId );
			if (product != null)
			{
				// A store receipt counts as owned; without one, base.IsPurchased decides.
				if (product.hasReceipt)
					return product.hasReceipt;
				else
					return base.IsPurchased(productId);
			}
		}

		return base.IsPurchased(productId);
	}

	public override bool IsAvailable( string productId )
	{
		// If Purchasing has been initialized ...
		if (IsInitialized())
		{
			// ... look up the Product reference with the general product identifier and the Purchasing 
			// system's products collection.
			var product = m_StoreController.products.WithID( productId );
			if (product != null)
			{
				// If the look up found a product for this device's store and that product is ready to be sold ... 
				if( product.availableToPurchase )
					return true;
			}
		}

		// False both before initialization and for ids the store does not know.
		return false;
	}

	public override string GetLocalizedPrice( string productId )
	{
		if (IsInitialized())
		{
			var product = m_StoreController.products.WithID( productId );
			if (product != null)
			{
				// An empty store price falls through to the placeholder.
				if( product.metadata.localizedPriceString != string.Empty )
					return product.metadata.localizedPriceString;
			}
		}
		return "$?.??";
	}

	public override string GetLocalizedTitle( string productId )
	{
		if (IsInitialized())
		{
			var product = m_StoreController.products.WithID( productId );
			if (product != null)
			{
				if( product.metadata.localizedTitle != string.Empty )
					return product.metadata.localizedTitle;
			}
		}

		return "Default Localized Title";
	}

	public override string GetLocalizedDescription( string productId )
	{
		if (IsInitialized())
		{
			var product = m_StoreController.products.WithID( productId );
			if (product != null)
			{
				if( product.metadata.localizedDescription != string.Empty )
					return product.metadata.localizedDescription;
			}
		}

		return "Default Localized Description";
	}

	/// <summary>
	/// Every path reports through the purchase handler, and only Apple platforms attempt a restore.
	/// </summary>
	public override void RestorePurchases()
	{
		// If Purchasing has not yet been set up ...
		if (!IsInitialized())
		{
			if (m_PurchaseCompleteHandler != null)
			{
				m_PurchaseCompleteHandler(false); // Failed
			}
			// ... report the situation and stop restoring. Consider either waiting for longer, or retrying initialization.
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}

		// If we are running on an Apple device ... 
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			// ... begin restoring purchases
			Debug.Log("RestorePurchases started ...");

			// Fetch the Apple store-specific subsystem.
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
			// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
			apple.RestoreTransactions((result) => {
				// The first phase of restoration. If no more responses are received on ProcessPurchase then 
				// no purchases are available to be restored.
				if (m_PurchaseCompleteHandler != null)
				{
					// This reports whether the restore request succeeded, not that something was
					// restored. Each restored product arrives later through ProcessPurchase, which
					// calls the handler with true again, so the handler can fire several times.
					m_PurchaseCompleteHandler(result);
				}
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		else
		{
			if (m_PurchaseCompleteHandler != null)
			{
				m_PurchaseCompleteHandler(false); // Failed
			}
			// We are not running on an Apple device. No work is necessary to restore purchases.
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

	/// <summary>
	/// Both references are set together in OnInitialized, so either both are null or neither is.
	/// </summary>
	public override bool IsInitialized()
	{
		// Only say we are initialized if both the Purchasing references are set.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	/// <summary>
	/// Called when Unity IAP is ready to make purchases.
	/// </summary>
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		// The references are stored before the handler runs, so the handler can already query
		// prices and availability.
		Debug.Log ("OnInitialized: PASS");

		// Overall Purchasing system, configured with products for this application.
		m_StoreController = controller;
		// Store specific subsystem, for accessing device-specific store features.
		m_StoreExtensionProvider = extensions;

		if (m_InitCompleteHandler != null)
		{
			m_InitCompleteHandler(true);
		}

		
	}

	/// <summary>
	/// Called when Unity IAP encounters an unrecoverable initialization error.
	///
	/// Note that this will not be called if Internet is unavailable; Unity IAP
	/// will attempt initialization until it becomes available.
	/// </summary>
	public void OnInitializeFailed (InitializationFailureReason error)
	{
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
		
		m_InitCompleteHandler(false);
	}

	/// <summary>
	/// Restored purchases also pass through here, not just new ones.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase( PurchaseEventArgs args )
	{
		string productId = args.purchasedProduct.definition.id;

		if (m_PurchaseCompleteHandler != null)
		{
			m_PurchaseCompleteHandler(true);
		}

		// Returning Complete tells Unity IAP the purchase is finished and will not be redelivered
		// at next launch, so SavePurchase must record it now.
		SavePurchase(productId);

		// Return a flag indicating whether this product has completely been received, or if the application needs 
		// to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
		// saving purchased products to the cloud, and when that save is delayed. 
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed( Product product, PurchaseFailureReason failureReason)
	{
		// A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
		// this reason with the user.
		if (m_PurchaseCompleteHandler != null)
		{
			m_PurchaseCompleteHandler(false);
		}
		// The store-specific id is logged, which can differ from the product id used elsewhere.
		Debug.Log(String.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}

}
