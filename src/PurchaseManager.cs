/*
 * Chooses a purchasing backend on Awake and exposes it through the static Get, which returns null
 * until Init has run. With IAP enabled in the build config, a PurchaserUnity registers the episode
 * products and later calls InitComplete; otherwise a PurchaserNull is used and no callback
 * follows.
 */
using UnityEngine;
using System.Collections.Generic;



public class PurchaseManager : Singleton<PurchaseManager>
{

	public const string PRODUCT_EPISODE2 = "com.valdatix.episode2";
	public const string PRODUCT_EPISODE3 = "com.valdatix.episode3";
	public const string PRODUCT_EPISODEPACK = "com.valdatix.episodepack";

	public struct Product
	{
		public string productId;
		public eProductType productType;

		public Product(string id, eProductType type)
		{
			productId   = id;
			productType = type;
		}
	}
	
	public enum eProductType
	{
		eConsumable,
		eNonConsumable,
		eSubscription
	};

	public static List<Product> products = new List<Product>
	{
		new Product(PRODUCT_EPISODE2, eProductType.eNonConsumable),
		new Product(PRODUCT_EPISODE3, eProductType.eNonConsumable),
		new Product(PRODUCT_EPISODEPACK, eProductType.eNonConsumable)

	};

	private static IPurchaser m_Purchaser = null;

	public static IPurchaser Get()
	{
		return m_Purchaser;
	}

	protected override void Awake()
	{
		base.Awake();

		Init();
	}

	public void Init()
	{
		if (Singleton<GameManager>.Instance.buildConfig.IAP)
		{
			m_Purchaser = new PurchaserUnity();
			m_Purchaser.Init(products, InitComplete);
		}
		else
		{
			m_Purchaser = new PurchaserNull();
		}
	}

	/// <summary>
	/// The play button is refreshed whether bSuccess is true or false, and the refresh is skipped
	/// if the main menu manager has no instance yet.
	/// </summary>
	public void InitComplete(bool bSuccess )
	{
	    if (Singleton<MainUIInterfaceManager>.Instance != null)
	    {
            Singleton<MainUIInterfaceManager>.Instance.SetMainMenuPlayButtonStatus();
	    }
	}



}
