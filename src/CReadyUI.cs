/*
 * Drives the pre-game ready screen: each frame it redraws the play-bonus gauge, the item counts
 * and a one-hour ad cooldown gauge from the shared CCommon state, and turns one-shot CCommon flags
 * into item popups. Button handlers grant items through the play bonus, a rewarded ad or a
 * purchase, persist them with CCommon.Save, and show reward popups through SetEnablePopItemGet. It
 * also starts or stops Everyplay recording according to the isRecord toggle.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;

public class CReadyUI : MonoBehaviour {
	public UISlider		playBonusGauge;

	public UIButton		playBonusItemBtn;
	public GameObject	playBonusItemBtnGlow;
	public UILabel		playBonusItemBtnTxt;

	public UISlider		viewAdCoolTimeGauge;
	public UIButton		viewAdBtn;
	public GameObject	viewAdBtnGlow;

	public UILabel iapRrice;

	public UILabel itemRainbowStarQty;
	public UILabel itemUpBlockQty;
	public UILabel itemClearBlockQty;

	public GameObject popItemGetRainbowStar;
	public GameObject popItemGetUpBlock;
	public GameObject popItemGetClearBlock;
	public GameObject popItemGet3;
	public GameObject popItemGet15;
	private EnumPopType popType;

	public GameObject itemGetSnd;

	public GameObject recordBtnOn;
	public GameObject recordBtnOff;

	public GameObject shareBtn;

	// Use this for initialization
	void Start () {
		// Start sets the widgets once so the first frame already matches CCommon; Update then
		// repeats the gauge refresh every frame.
		UpdatePlayBonusGauge(CCommon.playCnt);

		// Plays each popup's tweens in reverse so all five start closed.
		SetEnablePopItemGet( EnumPopType.PT_RAINBOW, false);
		SetEnablePopItemGet( EnumPopType.PT_UPBLOCK, false);
		SetEnablePopItemGet( EnumPopType.PT_CLEARBLOCK, false);
		SetEnablePopItemGet( EnumPopType.PT_ITEM3, false);
		SetEnablePopItemGet( EnumPopType.PT_ITEM15, false);

		SetIapPrice(CCommon.iapInfoPrice[0]);

		// A recording still running from the previous game is stopped on return to this screen.
		if(Everyplay.IsRecording()) {
			Everyplay.StopRecording(); 
		}
		// Only isRecord == 1 counts as on; any other value shows the off button.
		if(CCommon.isRecord == 1) {
			recordBtnOn.SetActive(true);
			recordBtnOff.SetActive(false);
		} else {
			recordBtnOn.SetActive(false);
			recordBtnOff.SetActive(true);
		}
	}
	
	// Update is called once per frame
	void Update () {
		UpdatePlayBonusGauge(CCommon.playCnt);

		itemRainbowStarQty.text ="X" + CCommon.itemRainbowStarQty;
		itemUpBlockQty.text ="X" + CCommon.itemUpBlockQty;
		itemClearBlockQty.text ="X" + CCommon.itemClearBlockQty;

		// Ticks are 100-nanosecond units, so dividing by TicksPerMillisecond, 1000 and 60 gives
		// whole minutes with integer truncation; 30 minutes after the last ad gives 30, and the
		// gauge shows 0.5.
		long elapsedMinutes = ((DateTime.Now.Ticks - CCommon.lastADViewTime) / TimeSpan.TicksPerMillisecond / 1000) / 60;
		// Below 60 minutes the fraction stays under 1, so the button stays disabled; from 60
		// minutes on exactly 1.0f is passed, which is the only value that enables it.
		if( elapsedMinutes < 60) {
			UpdateViewAdCoolTimeGauge( elapsedMinutes / 60.0f);
		} else {
			UpdateViewAdCoolTimeGauge( 1.0f);
		}

		// The flag is cleared before the popup opens, so each purchase success shows the 15-item
		// popup once.
		if(CCommon.iapSuccess) {
			CCommon.iapSuccess = false;
			SetEnablePopItemGet(EnumPopType.PT_ITEM15, true);
		}

		// Likewise, each time showFullAD is set, one random item and its popup are granted once.
		if(CCommon.showFullAD) {
			CCommon.showFullAD = false;
			GetRandomItem();
		}
	}

	private void UpdatePlayBonusGauge(int _cnt) {
		// Counts above 5 are clamped, so the gauge fills at 5 plays; 3 plays gives value 0.6 and
		// the text 3/5, while 7 plays shows the enabled RANDOM FREE ITEM button.
		if(_cnt >= 5) {
			_cnt = 5;
		}
		playBonusGauge.value = _cnt / 5.0f;
		if(_cnt == 5) {
			playBonusItemBtn.isEnabled = true;
			playBonusItemBtnGlow.SetActive(true);
			SetPlayBonusItemBtnTxt("RANDOM\nFREE ITEM");
		}else {
			playBonusItemBtn.isEnabled = false;
			playBonusItemBtnGlow.SetActive(false);
			SetPlayBonusItemBtnTxt(_cnt + "/5 MORE\nPLAY GAME");
		}
	}

	public void UpdateViewAdCoolTimeGauge(float _value) {
		if(_value > 1.0f) {
			_value = 1.0f;
		}

		viewAdCoolTimeGauge.value = _value;
		// Exact comparison works because callers pass either a fraction below 1 or the literal
		// 1.0f; values above 1 are clamped first.
		if(_value == 1.0f) {
			viewAdBtn.isEnabled = true;
			viewAdBtnGlow.SetActive(true);
		}else {
			viewAdBtn.isEnabled = false;
			viewAdBtnGlow.SetActive(false);
		}
	}

	private void SetPlayBonusItemBtnTxt(string _txt) {
		playBonusItemBtnTxt.text = _txt; 
	}

	public void SetIapPrice(string _txt) {
		iapRrice.text = _txt;
	}

	/// <summary>
	/// Maps the type to its popup object; a type with no match leaves popItemGet null and nothing
	/// happens. Each popup needs children named blackBg, Panel and ButtonBack carrying the tween
	/// components, or the lookup throws.
	/// </summary>
	public void SetEnablePopItemGet(EnumPopType _type, bool _flag) {
		GameObject popItemGet = null;

		if(_type == EnumPopType.PT_RAINBOW) {
			popItemGet = popItemGetRainbowStar;
		}
		if(_type == EnumPopType.PT_UPBLOCK) {
			popItemGet = popItemGetUpBlock;
		}
		if(_type == EnumPopType.PT_CLEARBLOCK) {
			popItemGet = popItemGetClearBlock;
		}
		if(_type == EnumPopType.PT_ITEM3) {
			popItemGet = popItemGet3;
		}
		if(_type == EnumPopType.PT_ITEM15) {
			popItemGet = popItemGet15;
		}

		if(popItemGet) {
			// blackBg
			TweenAlpha blackBg = popItemGet.transform.FindChild("blackBg").GetComponent<TweenAlpha>();
			// popUp
			TweenPosition panel = popItemGet.transform.FindChild("Panel").GetComponent<TweenPosition>();
			// CloseButton
			TweenPosition btn = popItemGet.transform.FindChild("ButtonBack").GetComponent<TweenPosition>();
			
			// Opening enables each tween before playing it forward; closing only plays them in
			// reverse.
			if(_flag) {
				blackBg.enabled = true;
				blackBg.PlayForward();
				panel.enabled = true;
				panel.PlayForward();
				btn.enabled = true;
				btn.PlayForward();

				// 사운드 재생
				// The sound object is created only when a popup opens and removes itself after 2
				// seconds.
				Destroy(Instantiate(itemGetSnd), 2.0f);
			} else {
				blackBg.PlayReverse();
				panel.PlayReverse();
				btn.PlayReverse();
			}
		}
	}

	public void SetActiveShareBtn(bool _flag) {
		shareBtn.SetActive(_flag);
	}
	
	public void OnStartBtn() {
		GameObject modeControl = GameObject.Find("ModeControl");
		if(modeControl != null) {
			modeControl.SendMessage("Set", "GameMode");
		}
		
		// Every game start adds one step to the play achievement.
		GooglePlayManager.instance.IncrementAchievementById( "YOUR_PLAY_ACHIEVEMENT_ID", 1);

		// Recording starts only when the device supports it and the player's toggle is on.
		if(Everyplay.IsRecordingSupported() && CCommon.isRecord == 1) {
			Everyplay.StartRecording();
		}
	}

	private void GetRandomItem() {
		// Range with int arguments excludes the upper bound, so 0, 1 and 2 each pick one of the
		// three item kinds with equal chance.
		int randomValue = UnityEngine.Random.Range(0, 3);
		switch (randomValue) {
		case 0:
			CCommon.itemUpBlockQty++;
			SetEnablePopItemGet(EnumPopType.PT_UPBLOCK, true);
			break;
		case 1:
			CCommon.itemRainbowStarQty++;
			SetEnablePopItemGet(EnumPopType.PT_RAINBOW, true);
			break;
		case 2:
			CCommon.itemClearBlockQty++;
			SetEnablePopItemGet(EnumPopType.PT_CLEARBLOCK, true);
			break;
		}
	}

	public void OnPlayBonusBtn() {
		Debug.Log("On PlayBonus Btn");

		// The button is only enabled at 5 plays; resetting the count to 0 restarts the gauge
		// before the item is granted and saved.
		CCommon.playCnt = 0;
		GetRandomItem();
		
		CCommon.Save();
	}

	public void OnViewAdBtn() {
		Debug.Log("On View AD Btn");

		// Repeats the cooldown check from Update, so a press before 60 minutes does nothing.
		long elapsedMinutes = ((DateTime.Now.Ticks - CCommon.lastADViewTime) / TimeSpan.TicksPerMillisecond / 1000) / 60;
		if( elapsedMinutes < 60) {
			return;
		}

		ShowOptions showOption = new ShowOptions ();
		showOption.pause = true;
		showOption.resultCallback = (ShowResult result) => {
			HandleShowResult(result);
			// The 3-item popup opens only when the ad finished and the items were granted.
			if(result == ShowResult.Finished) {
				SetEnablePopItemGet( EnumPopType.PT_ITEM3, true);
			}
		};
		// The result arrives later through the callback above, after this method has already
		// returned.
		Advertisement.Show(null, showOption);

		// The cooldown restarts as soon as the ad is requested, whatever its result, and the time
		// is stored both under the adtime key and through CCommon.Save.
		CCommon.lastADViewTime = DateTime.Now.Ticks;
		PlayerPrefs.SetString("adtime", CCommon.lastADViewTime.ToString());
		PlayerPrefs.Save();
		
		CCommon.Save();
	}

	/// <summary>
	/// Only a finished ad grants one of each item and saves; skipped and failed ads grant nothing.
	/// </summary>
	public static void HandleShowResult (ShowResult result){
		switch (result) {
			case ShowResult.Finished:
				CCommon.itemClearBlockQty++;
				CCommon.itemRainbowStarQty++;
				CCommon.itemUpBlockQty++;
				CCommon.Save();
				break;
			case ShowResult.Skipped:
				Debug.Log ("The ad was skipped before reaching the end.");
				break;
			case ShowResult.Failed:
				break;
		}
	}

	public void OnIapBtn() {
		Debug.Log("On IAP Btn");

		// On devices this only starts the store purchase of the items product; no items are added
		// here.
		if(Application.platform == RuntimePlatform.Android) {
			AndroidInAppPurchaseManager.instance.purchase("items");
		}

		if(Application.platform == RuntimePlatform.IPhonePlayer) {
			IOSInAppPurchaseManager.instance.buyProduct("items");
		}

		// In the Windows editor the purchase is granted at once: 5 of each kind, and iapSuccess
		// makes the next Update open the 15-item popup.
		if(Application.platform == RuntimePlatform.WindowsEditor) {
			CCommon.itemClearBlockQty += 5;
			CCommon.itemRainbowStarQty += 5;
			CCommon.itemUpBlockQty += 5;
			
			CCommon.iapSuccess = true;
		}

		CCommon.Save();
	}

	public void OnPopCloseBtn() {
		// Reverses all five popups, since the close button does not know which one is open.
		SetEnablePopItemGet( EnumPopType.PT_RAINBOW, false);
		SetEnablePopItemGet( EnumPopType.PT_UPBLOCK, false);
		SetEnablePopItemGet( EnumPopType.PT_CLEARBLOCK, false);
		SetEnablePopItemGet( EnumPopType.PT_ITEM3, false);
		SetEnablePopItemGet( EnumPopType.PT_ITEM15, false);
	}

	public void OnRankBtn() {
		Debug.Log("rank btn");	
		GooglePlayManager.instance.ShowLeaderBoardById( "YOUR_LEADERBOARD_ID");
	}

	public void OnAchieveBtn() {
		Debug.Log("achieve btn");	
		GooglePlayManager.instance.ShowAchievementsUI();
	}

	public void OnWatchReplaysBtn() {
		Debug.Log("On Watch Replay Btn");	
		
		Everyplay.Show();
	}

	public void OnRecordPlayBtn() {
		Debug.Log("On Record Play Btn");	

		// Toggles between 0 and 1; any other stored value is left as is and shows the off button.
		if(CCommon.isRecord == 0) {
			CCommon.isRecord = 1;
		}else if(CCommon.isRecord == 1) {
			CCommon.isRecord = 0;
		}

		if(CCommon.isRecord == 1) {
			Debug.Log("Record On");
			recordBtnOn.SetActive(true);
			recordBtnOff.SetActive(false);
		}else {
			Debug.Log("Record Off");
			recordBtnOn.SetActive(false);
			recordBtnOff.SetActive(true);
		}

		CCommon.Save();
	}

	public void OnShareBtn() {
		Debug.Log("On Share Btn");	

		Everyplay.ShowSharingModal();
	}
}
