/*
 * Episode menu that forwards scene loads to the main UI manager cached in Start and asks for
 * confirmation before erasing choices.
 */
using UnityEngine;


public class EpisodesUI : BaseGameUI 
{
    MainUIInterfaceManager mainUIInterfaceMgr;

	void Start () 
	{
       mainUIInterfaceMgr = Singleton<MainUIInterfaceManager>.Instance;
	}

    public void ShowClearDataPopUp()
    {
        if (mainUIInterfaceMgr && mainUIInterfaceMgr.popUpUIScript)
        {
            // Confirming runs EraseChoices; cancelling only logs.
            mainUIInterfaceMgr.popUpUIScript.ShowPopUp("Are You Sure?", "Erase choices for this act and others?",
                delegate
                {
					EraseChoices();                   
                },
            delegate
                {
                    Debug.Log("don't erase");
                    
                });
        }    
    }

	void EraseChoices()
	{
		Debug.Log("choices erased");
	}


	public void LoadSpecificScene(int sceneNumber)
	{
		// The manager is null until Start has run, and a load requested before then is dropped.
		if (mainUIInterfaceMgr)
		{
			mainUIInterfaceMgr.LoadSpecificScene(sceneNumber);

		}
	}
}
