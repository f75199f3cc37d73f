/*
 * Ready-screen mode: Init shows the ready UI and starts the title music.
 */
using UnityEngine;

public class CReadyMode : CModeObject 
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
			// On Android, releasing Escape asks ModeControl to switch to TitleMode.
			GameObject ctrl = GameObject.Find ("ModeControl");
			if ( ctrl != null ) 
				ctrl.SendMessage ( "Set",  "TitleMode" );
		}
	}
	
	// interface
	public override void Init()
	{
		uiManager.SetUI ( UiMode.UM_READY );
		CSoundManager soundManager = CSoundManager.GetInstance();
		soundManager.PlayBGM( "Sound/sndPrefab_TitleBGM" );
	}
	
	public override void Close()
	{
	}
	
	public override void Pause( bool isPause )
	{
	}
}
