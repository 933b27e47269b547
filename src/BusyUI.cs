using UnityEngine;

public class BusyUI : BaseGameUI 
{
    
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	/// <summary>
	/// The playSound argument is ignored; the overlay always plays the open sound.
	/// </summary>
	public override void Show (bool playSound = true)
	{
		base.Show(true);
	}
	public override void Hide ()
	{
		base.Hide();
	}
}
