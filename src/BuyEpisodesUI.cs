/*
 * Store panel offering three episode purchases. Show registers the completion callback and greys
 * out every option. With no network it shows the offline message and stops; otherwise it enables
 * each option that the purchase manager reports as initialized, available and not blocked by an
 * owned product. Buy and Restore show the busy screen, start the store request and close the
 * panel. The callback later hides the busy screen and logs analytics for a successful Buy, using
 * the product remembered in m_sSelectedProduct.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BuyEpisodesUI : BaseGameUI 
{
	[System.Serializable]
	public class PurchaseOption {
		public Text Title;
		public Text Description;
		public Image Image;
		public Button Button;
		public Text ButtonText;
		public string product;
	}

	public PurchaseOption Episode2;
	public PurchaseOption Episode3;
	public PurchaseOption EpisodePack;
	[SerializeField] private GameObject RestoreButton;
	[SerializeField] private GameObject ScrollView;
	public GameObject OfflineMessage;
	string m_sSelectedProduct = string.Empty;
	
	protected override void Awake () 
	{
		base.Awake();

		// Hiding the restore button also sets the scroll view's bottom offset to 20, so ScrollView
		// must be assigned whenever RestoreButton is.
		if (RestoreButton != null) {
			RestoreButton.gameObject.SetActive(false);
			
			RectTransform rt = ScrollView.GetComponent<RectTransform>();
			rt.offsetMin = new Vector2(rt.offsetMin.x, 20.0f);
		}
	}
	
	public void Buy(string product) 
	{
		if (AudioManagerUI.Instance != null)
			AudioManagerUI.PlaySfx(SfxType.ButtonPress);

		Debug.Log ("Buy initiated for: "+product);
	    if(MainUIInterfaceManager.Instance)
        {
			MainUIInterfaceManager.Instance.ShowBusyScreen();
        }
        // Remembered so the completion callback can name the product in analytics.
        m_sSelectedProduct = product;
        PurchaseManager.Get().PurchaseProduct (product);
	
        Hide();
	}
	
	public void Restore() {


		if (AudioManagerUI.Instance != null)
			AudioManagerUI.PlaySfx(SfxType.ButtonPress);

        if(MainUIInterfaceManager.Instance)
        {
			MainUIInterfaceManager.Instance.ShowBusyScreen();
        }
        // Cleared so that a restore's completion logs no purchase event.
        m_sSelectedProduct = string.Empty;
        PurchaseManager.Get().RestorePurchases();
        Hide();
		
	}

    public void PurchaseCompleteHandler(bool bSuccess)
    {
        if(MainUIInterfaceManager.Instance)
        {
			MainUIInterfaceManager.Instance.HideBusyScreen();
        }
		MainUIInterfaceManager.Instance.SetMainMenuPlayButtonStatus();
        // Logs only after a successful Buy; a restore or a failure just resets the stored product.
        if (m_sSelectedProduct != string.Empty && bSuccess)
        {
            Dictionary<string, object> dictParams = new Dictionary<string, object>();
            dictParams.Add("product", m_sSelectedProduct);
            AnalyticsManager.Instance.LogEvent("Purchase", dictParams);
        }

        m_sSelectedProduct = string.Empty;
    }
	public override void Show (bool playSound = true)
	{
        base.Show(true);
        // Registered on each Show so that completions reach this panel's handler.
        PurchaseManager.Get().SetPurchaseCompleteHandler(PurchaseCompleteHandler);

        // All options start greyed out and unclickable, and the checks below re-enable only the
        // valid ones, so being offline leaves all three disabled.
        DisablePurchaseOption(Episode2);
        DisablePurchaseOption(Episode3);
        DisablePurchaseOption(EpisodePack);
        if (!CheckOnline())
        {
            OfflineMessage.SetActive(true);
            return; // Not Available
        }
        OfflineMessage.SetActive(false);
        // A single episode is offered only if neither it nor the pack is owned. The pack, checked
        // below, is offered only if neither the pack nor either single episode is owned.
        if(PurchaseManager.Get().IsInitialized() && PurchaseManager.Get().IsAvailable ("com.valdatix.episode2") && !PurchaseManager.Get().IsPurchased ("com.valdatix.episode2") && !PurchaseManager.Get().IsPurchased ("com.valdatix.episodepack"))
            EnablePurchaseOption(Episode2);
        if (PurchaseManager.Get().IsInitialized() && PurchaseManager.Get().IsAvailable ("com.valdatix.episode3") && !PurchaseManager.Get().IsPurchased ("com.valdatix.episode3") && !PurchaseManager.Get().IsPurchased ("com.valdatix.episodepack"))
            EnablePurchaseOption(Episode3);
        
        if (PurchaseManager.Get().IsInitialized() && PurchaseManager.Get().IsAvailable ("com.valdatix.episodepack") && !PurchaseManager.Get().IsPurchased ("com.valdatix.episodepack") && !PurchaseManager.Get().IsPurchased ("com.valdatix.episode2") && !PurchaseManager.Get().IsPurchased ("com.valdatix.episode3"))
            EnablePurchaseOption(EpisodePack);
    }
        
    private void DisablePurchaseOption(PurchaseOption option)
	{
		// The half-grey tint marks the option as unavailable, and the empty button text hides any
		// earlier price.
		option.Title.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		option.Image.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		option.Description.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);

		option.ButtonText.text = string.Empty;
		option.Button.interactable = false;
	}

    private void EnablePurchaseOption(PurchaseOption option)
	{
        // The button label shows the store's localized price for the option's product.
        option.ButtonText.text = PurchaseManager.Get().GetLocalizedPrice(option.product);
		option.Title.color = new Color(1f, 1f, 1f, 1.0f);
		option.Image.color = new Color(1f, 1f, 1f, 1.0f);
		option.Description.color = new Color(1f, 1f, 1f, 1.0f);

		option.Button.interactable = true;
	}	

	bool CheckOnline()
	{
		NetworkReachability internetStatus = Application.internetReachability;
		if(internetStatus == NetworkReachability.NotReachable)
		{
			return false;
		}
		else
			return true;
	}

	public override void Hide ()
	{
		base.Hide();
	}
}
