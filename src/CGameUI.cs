/*
 * Drives the in-game HUD: every frame it copies shared static state from CCommon (pause flag,
 * score, bomb gauge, item counts, fever time) into NGUI widgets and runs a short ready/start
 * countdown. Button handlers change that shared state and talk to other objects found by name with
 * string messages: "ModeControl" for pausing and switching modes, "GameMode" for item effects and
 * game over. Background music is handled in two places, this object's own AudioSource and the
 * sound manager's BGM instance, and the pause and resume paths touch both. GameOver uses the
 * time-up message's active state as a guard, so it runs once per round.
 */
using UnityEngine;

public class CGameUI : MonoBehaviour {
	public UILabel scoreTxt;
	public UISlider timeGauge;
	public UISlider bombGauge;
	public UILabel time;
	public GameObject comboEft;
	public UILabel curComboTxt;
	int clearNum;
	

	public UIButton itemRainbowStarBtn;
	public UIButton itemUpBlockBtn;
	public UIButton itemClearBlockBtn;

	public GameObject itemRainbowStarDisable;
	public GameObject itemUpBlockDisable;
	public GameObject itemClearBlockDisable;

	public UILabel itemRainbowStarQty;
	public UILabel itemUpBlockQty;
	public UILabel itemClearBlockQty;

	public GameObject pausePanel;
	public GameObject timeUpMsg;

	public GameObject readyStart;
	/// <summary>
	/// Counts down from 2.5 seconds in Update; the ready/start panel is hidden once it reaches
	/// zero.
	/// </summary>
	float readyStartTime;
	/// <summary>
	/// Latches true after the start sound first plays, so the sound is not restarted if it ends
	/// while the countdown is still under one second.
	/// </summary>
	bool startSfxPlayFlag;

	public GameObject feverModeGauge;

	// Use this for initialization
	void Start () 
	{
		UpdateScoreTxt();
		clearNum = 1;

		SetEnableTimeUpMsg(false);

		readyStart.SetActive(true);
		readyStartTime = 2.5f;
		// Stopping here means the start sound is heard only when Update starts it, about 1.5
		// seconds into the 2.5 second countdown.
		readyStart.GetComponent<AudioSource>().Stop();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Polled every frame. While the flag is set, the panel is forced on and both music sources
		// are paused on every frame; nothing here resumes them.
		if(CCommon.isPaused) {
			pausePanel.SetActive(true);
			if(GetComponent<AudioSource>().isPlaying) {
				GetComponent<AudioSource>().Pause();
			}
			CSoundManager sndMgr = CSoundManager.GetInstance();
			sndMgr.PauseBGM(true);
		} else {
			pausePanel.SetActive(false);
		}

		if (readyStartTime >0.0f)
		{
			readyStartTime -= Time.smoothDeltaTime;

			if (readyStartTime < 1.0f){
				if(readyStart.GetComponent<AudioSource>().isPlaying == false && startSfxPlayFlag == false) {
					readyStart.GetComponent<AudioSource>().Play();
					startSfxPlayFlag = true;
				}
			}
		}
		else{
			readyStart.SetActive(false);
		}

		UpdateScoreTxt();
		// The ratio of current to maximum charge becomes the slider fill, e.g. 30 of 100 gives
		// 0.3.
		UpdateBombGauge(CCommon.bombGuage/CCommon.bombGuageMax);
		itemRainbowStarQty.text = "X" + CCommon.itemRainbowStarQty;
		itemUpBlockQty.text = "X" + CCommon.itemUpBlockQty;
		itemClearBlockQty.text = "X" + CCommon.itemClearBlockQty;

		SetEnableItemRainbowStarBtn();
		SetEnableItemUpBlockBtn();
		SetEnableItemClearBlockBtn();
		// Shown only in fever mode, with five seconds as a full gauge, e.g. 2.5 seconds left fills
		// it halfway.
		UpdateFeverTimeGauge(CCommon.feverTime);
	}

	public void UpdateScoreTxt()
	{
		// Thousands separators and no decimals, e.g. 1234567 shows as "1,234,567".
		scoreTxt.text = CCommon.curScore.ToString("#,##0");
	}

	public void UpdateFeverTimeGauge(float _feverTime){
		if(CCommon.isFeverMode){
			feverModeGauge.SetActive(true);
			feverModeGauge.GetComponent<UISlider>().value = _feverTime/5.0f;
		}
		else{
			feverModeGauge.SetActive(false);
		}
	}

	public void UpdateTimeGauge(float gameTime)
	{
			// During fever mode the clock display freezes and time-out is not checked. Sixty
			// seconds is a full gauge, e.g. 30 gives 0.5, and "N0" rounds the label to whole
			// seconds.
			if(CCommon.isFeverMode == false){
				if(gameTime <= 0.0f) {
					GameOver();
				}
				
				
				timeGauge.value = gameTime /60.0f;
				
				time.text = gameTime.ToString("N0");
			}
	}

	public void GameOver()
	{
		// While the time-up message is showing, game over has already been handled; repeat calls,
		// such as UpdateTimeGauge being called again at zero time, return here.
		if(timeUpMsg.activeSelf) {
			return;
		}
		gameObject.GetComponent<AudioSource>().Stop();
		
		GameObject obj = GameObject.Find("GameMode");
		if(obj != null) {
			obj.SendMessage("GameOver");
		}
		
		SetEnableTimeUpMsg(true);
		Debug.Log("GameUI.GameOver");
		
	}

	public void SetEnableTimeUpMsg(bool _flag)
	{
		timeUpMsg.SetActive(_flag);
		if(_flag==true) { timeUpMsg.GetComponent<AudioSource>().Play(); }
	}

	public void UpdateBombGauge(float _value)
	{
		bombGauge.value = _value;
	}

	public void ActiveComboEft(int _curCombo)
	{
		Debug.Log("COMBO :" + _curCombo);
		
		// Turning the effect off and on again restarts it even if the previous combo's effect is
		// still visible.
		comboEft.SetActive(false);
		comboEft.SetActive(true);
		curComboTxt.text = _curCombo.ToString();
	}

	public void ChangeClearBlockIndex(int _num)
	{
		clearNum = _num;
	}

	public void SetEnableItemRainbowStarBtn()
	{
		// Out of stock disables the button, tints the count red and shows the disabled overlay.
		// The other two item methods follow the same pattern, and Update calls all three every
		// frame.
		if(CCommon.itemRainbowStarQty > 0) {
			itemRainbowStarBtn.isEnabled = true;
			itemRainbowStarQty.color = new Color(1.0f, 1.0f, 1.0f);
			itemRainbowStarDisable.SetActive(false);
		} else {
			itemRainbowStarBtn.isEnabled = false;
			itemRainbowStarQty.color = new Color(0.8f, 0.0f, 0.0f);
			itemRainbowStarDisable.SetActive(true);
		}
	}

	public void SetEnableItemUpBlockBtn()
	{
		if(CCommon.itemUpBlockQty > 0) {
			itemUpBlockBtn.isEnabled = true;
			itemUpBlockQty.color = new Color(1.0f, 1.0f, 1.0f);
			itemUpBlockDisable.SetActive(false);
		} else {
			itemUpBlockBtn.isEnabled = false;
			itemUpBlockQty.color = new Color(0.8f, 0.0f, 0.0f);
			itemUpBlockDisable.SetActive(true);
		}
	}

	public void PlayBgm(bool _flag)
	{
		Debug.Log("BGM SET :" + _flag);
		if(_flag == true) {
			gameObject.GetComponent<AudioSource>().Play();
		} else {
			gameObject.GetComponent<AudioSource>().Pause();
		}
	}

	public void SetEnableItemClearBlockBtn()
	{
		if(CCommon.itemClearBlockQty > 0) {
			itemClearBlockBtn.isEnabled = true;
			itemClearBlockQty.color = new Color(1.0f, 1.0f, 1.0f);
			itemClearBlockDisable.SetActive(false);
		} else {
			itemClearBlockBtn.isEnabled = false;
			itemClearBlockQty.color = new Color(0.8f, 0.0f, 0.0f);
			itemClearBlockDisable.SetActive(true);
		}
	}

	public void OnPauseBtn()
	{
		Debug.Log("Paused");
		pausePanel.SetActive(true);
		GameObject obj = GameObject.Find("ModeControl");
		if(obj != null) {
			obj.SendMessage("Pause", true);
		}

		// Both music sources are paused: this object's own track and the sound manager's BGM.
		PlayBgm(false);
		CSoundManager sndMgr = CSoundManager.GetInstance();
		sndMgr.PauseBGM(true);
	}

	public void OnResumeBtn()
	{
		Debug.Log("On Resume Btn");
		pausePanel.SetActive(false);
		GameObject obj = GameObject.Find("ModeControl");
		if(obj != null) {
			obj.SendMessage("Pause", false);
		}

		// In fever mode this object's own track stays paused, but the sound manager's BGM is
		// resumed in every case.
		if(!CCommon.isFeverMode) {
			PlayBgm(true);
		}
		CSoundManager sndMgr = CSoundManager.GetInstance();
		sndMgr.PauseBGM(false);
	}

	public void OnHomeBtn()
	{
		Debug.Log("On Home Btn");
		pausePanel.SetActive(false);
		GameObject obj = GameObject.Find("ModeControl");
		if(obj != null) {
			// The pause is cleared before the switch to ReadyMode, which closes the current mode.
			obj.SendMessage("Pause", false);
			obj.SendMessage("Set", "ReadyMode");
		}

		if(Everyplay.IsRecording()) {
			Everyplay.StopRecording();
		}
	}

	public void OnItemRainbowStarBtn()
	{
		// The stock is checked, then decremented and saved before the "GameMode" message is sent,
		// so the item is spent even if that object is not found. The achievement unlock runs on
		// every use.
		if(CCommon.itemRainbowStarQty <= 0) {
			return;
		}

		Debug.Log("OnItemRainbowStarBtn");
		CCommon.itemRainbowStarQty--;
		CCommon.Save();
		
		GameObject obj = GameObject.Find("GameMode");
		if(obj != null) {
			obj.SendMessage("DoItemRainbowStar");
		}


		SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID");
	}

	public void OnItemUpBlockBtn()
	{
		if(CCommon.itemUpBlockQty <= 0) {
			return;
		}
		
		Debug.Log("OnItemUpBlockBtn");
		CCommon.itemUpBlockQty--;
		CCommon.Save();
		
		GameObject obj = GameObject.Find("GameMode");
		if(obj != null) {
			obj.SendMessage("DoItemUpBlock");
		}

		SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID");
	}

	public void OnItemClearBlockBtn()
	{
		if(CCommon.itemClearBlockQty <= 0) {
			return;
		}

		Debug.Log("OnItemClearBlockBtn");
		CCommon.itemClearBlockQty--;
		CCommon.Save();

		GameObject obj = GameObject.Find("GameMode");
		if(obj != null) {
			obj.SendMessage("DoItemClearBlock");
		}

		SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID");
	}
}
