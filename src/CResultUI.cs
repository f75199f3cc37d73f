/*
 * Shows the end-of-game result screen: on start it counts the finished play, raises the high score
 * if beaten, saves, reports achievements and the leaderboard score, and stops any running
 * Everyplay recording with the score attached. A one-second timer then enables the continue
 * button, which returns to the ready screen. Update also turns a pending thumbnail texture into
 * the preview sprite once.
 */
using UnityEngine;

public class CResultUI : MonoBehaviour {
	public UILabel curScore;
	public UILabel highScore;

	public UIButton continueBtn;
	public GameObject continueMsg;
	private float resultTime;

	public GameObject shareBtn;
	public UI2DSprite vidoeSpr;

	// Use this for initialization
	void Start () {
		// This count feeds the play-bonus gauge on the ready screen.
		CCommon.playCnt++;
		if(CCommon.curScore > CCommon.highScore) {
			CCommon.highScore = CCommon.curScore;
		}
		curScore.text = CCommon.curScore.ToString();
		highScore.text = CCommon.highScore.ToString();

		// Continue stays disabled for about one second while Update counts this down.
		resultTime = 1.0f;
		continueMsg.SetActive(false);
		continueBtn.isEnabled = false;

		CCommon.Save();

		Leaderboard_Achieve();

		if(Everyplay.IsRecording()) {
			// The score is attached as metadata, formatted with thousands separators, before the
			// recording stops.
			Everyplay.SetMetadata(
				"score", CCommon.curScore.ToString("#,##0")
			);
			Everyplay.StopRecording(); 
		}
		if(CCommon.isRecord == 1) {
			shareBtn.SetActive(true);
		}else {
			shareBtn.SetActive(false);
		}
	}

	private void Leaderboard_Achieve() {
		// Each tier is reached when the score is at least its threshold; a score of 450000
		// increments the first two tier achievements by 100 each and leaves the rest untouched.
		float value = (float)CCommon.curScore / 200000;
		if(value >= 1.0f) {
			GooglePlayManager.instance.IncrementAchievementById( "YOUR_SCORE_ACHIEVEMENT_ID_1", 100); // Get 200,000 points

		}
		value = (float)CCommon.curScore / 400000;
		if(value >= 1.0f) {
			GooglePlayManager.instance.IncrementAchievementById( "YOUR_SCORE_ACHIEVEMENT_ID_2",  100); // Get 400,000 points
		}
		value = (float)CCommon.curScore / 600000;
		if(value >= 1.0f) {
			GooglePlayManager.instance.IncrementAchievementById( "YOUR_SCORE_ACHIEVEMENT_ID_3",  100); // Get 600,000 points
		}
		value = (float)CCommon.curScore / 800000;
		if(value >= 1.0f) {
			GooglePlayManager.instance.IncrementAchievementById( "YOUR_SCORE_ACHIEVEMENT_ID_4", 100); // Get 800,000 points
		}
		value = (float)CCommon.curScore / 1000000;
		if(value >= 1.0f) {
			GooglePlayManager.instance.IncrementAchievementById( "YOUR_SCORE_ACHIEVEMENT_ID_5",  100); // Get 1,000,000 points
		}
		GooglePlayManager.instance.SubmitScoreById("YOUR_LEADERBOARD_ID",CCommon.curScore);
	}

	// Update is called once per frame
	void Update () {
		if(resultTime > 0.0f) {
			resultTime -= Time.smoothDeltaTime;
		}else {
			continueMsg.SetActive(true);
			continueBtn.isEnabled = true;
		}

		// The texture is consumed once: the sprite is built from its full size and the shared
		// field cleared so it is not rebuilt each frame.
		if(CCommon.thumbnailTex != null) {
			vidoeSpr.sprite2D = Sprite.Create (CCommon.thumbnailTex, new Rect(0, 0, CCommon.thumbnailTex.width, CCommon.thumbnailTex.height), Vector2.zero);
			CCommon.thumbnailTex = null;
		}
	}

	public void ChangePreviewVideoImg(string _name) {
		vidoeSpr.sprite2D.name = _name;
	}
	
	public void OnContinueBtn() {
		// Ignores presses during the one-second delay.
		if(resultTime > 0.0f) {
			return;
		}

		GameObject modeControl = GameObject.Find("ModeControl");
		if(modeControl != null) {
			modeControl.SendMessage("Set", "ReadyMode");
		}
		
		CADManager adMgr = CADManager.GetInstance();
		adMgr.ShowCount(3);
	}

	public void OnWatchReplaysBtn() {
		Debug.Log("On Watch Replay Btn");	

		Everyplay.ShowSharingModal();

		shareBtn.SetActive(false);
	}
}
