/*
 * Marks two product keys as purchased in PlayerPrefs, then refreshes the main menu play button.
 */
using UnityEngine;

public class DebugPurchase : MonoBehaviour {

	public void PurchaseAll()
	{
		PlayerPrefs.SetInt("com.shuyan.episode2", 1);
		PlayerPrefs.SetInt("com.shuyan.episode3", 1);
        Singleton<MainUIInterfaceManager>.Instance.SetMainMenuPlayButtonStatus();
    }
}
