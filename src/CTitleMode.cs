/*
 * Runs the title screen mode: Init switches the UI to the title layout and starts the title music.
 * On Android the back key opens a quit dialog in Korean or English, and choosing yes saves data
 * and quits.
 */
using UnityEngine;

public class CTitleMode : CModeObject {
	public CUiManager uiManager;

	void Start()
	{
	}

	void Update()
	{
		if(Input.GetKeyUp(KeyCode.Escape)) {
			if(Application.platform != RuntimePlatform.Android) {
			}
			else {
				AndroidDialog dlg;
				if(Application.systemLanguage == SystemLanguage.Korean) {
					dlg = AndroidDialog.Create("Quit?", "정말 종료하시겠습니까?");
				}
				else {
					dlg = AndroidDialog.Create("Quit?", "Are you sure?");
				}
				dlg.addEventListener( "complete", OnDialogClose );
			}
		}

	}

	void OnDialogClose(UnionAssets.FLE.CEvent e) {
		AndroidDialog dlg = (e.dispatcher as AndroidDialog);
		// The listener is removed first, so one dialog result is handled once.
		dlg.removeEventListener( "complete", OnDialogClose);

		switch((AndroidDialogResult) e.data) {
		case AndroidDialogResult.YES:
			CCommon.Save();
			Application.Quit();
			break;
		case AndroidDialogResult.NO:
			break;
		}
	}

	public override void Init()
	{
		uiManager.SetUI(UiMode.UM_TITLE);

		CSoundManager sndMgr = CSoundManager.GetInstance();
		sndMgr.PlayBGM("Sound/sndPrefab_TitleBGM");
	}

	public override void Close()
	{
	}

	public override void Pause(bool isPause)
	{
	}
}
