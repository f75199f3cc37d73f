using UnityEngine;

// The splash screen; CCiUI hands on to TitleMode.
public class CCiMode : CModeObject
{
	public CUiManager uiManager;

	public override void Init()
	{
		uiManager.SetUI(UiMode.UM_CI);
	}
}
