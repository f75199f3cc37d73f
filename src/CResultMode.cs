using UnityEngine;

public class CResultMode : CModeObject 
{
	// ui
	public CUiManager uiManager;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// ESC 
		if ( Input.GetKeyUp(KeyCode.Escape) == true && Application.platform == RuntimePlatform.Android )
		{
			// Escape on the result screen returns to ready and shows an ad count.
			GameObject ctrl = GameObject.Find ("ModeControl");
			if ( ctrl != null ) 
				ctrl.SendMessage ( "Set",  "ReadyMode" );
			CADManager ad = CADManager.GetInstance();
			ad.ShowCount(3);
		}
	}
	
	// interface
	public override void Init()
	{
		uiManager.SetUI ( UiMode.UM_RESULT );
	}
	
	public override void Close()
	{
	}
	
	public override void Pause( bool isPause )
	{
	}
}
