/*
 * Lobby features: the quit dialog and its language, item counts and gauges, the play bonus, the
 * hourly ad reward, the paid item pack, Google Play calls, Everyplay recording and results, and
 * what survives a restart. Each test starts a fresh game, and most reach the lobby through Lobby;
 * effects are checked through the static CCommon fields, labels, object counts, the console log
 * and the saved prefs file.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class LobbyTests
{
	static void Lobby(Action setup = null)
	{
		Game.Start(setup);
		// The first press skips the splash and the second leaves the title.
		Game.Do("press OnNextBtn", "press OnStartBtn");
	}

	/// <summary>
	/// A fresh game starts with 9 here, three of each item.
	/// </summary>
	static int Items { get { return CCommon.itemRainbowStarQty + CCommon.itemUpBlockQty + CCommon.itemClearBlockQty; } }

	static float Popup(string name)
	{
		// A factor of 1 means the popup's slide-in has reached its end.
		return GameObject.Find(name).transform.FindChild("Panel").GetComponent<TweenPosition>().factor;
	}

	static string Saved()
	{
		return File.ReadAllText(PlayerPrefs.path);
	}

	[Fact]
	public void TitleOpensLobbyAndMoreGamesAndAsksBeforeQuitting()
	{
		Game.Start();
		// Escape then "no" has to leave the game running before "yes" is tried.
		Game.Do("press OnNextBtn", "press OnMoreGameBtn", "key escape", "dialog no");
		Assert.Contains("OpenURL http://www.moregames.example", Game.Log());
		Assert.Contains("Dialog: Quit? Are you sure?", Game.Log());
		Assert.False(Application.isQuit);
		Game.Do("key escape", "dialog yes");
		Assert.True(Application.isQuit);
		// Quitting saves the language.
		Assert.Contains("language=1", Saved());

		Game.Start(() => Application.systemLanguage = SystemLanguage.Korean);
		// After the Korean quit prompt is dismissed, the lobby still opens.
		Game.Do("press OnNextBtn", "key escape", "dialog no", "press OnStartBtn");
		Assert.Contains("Dialog: Quit? 정말 종료하시겠습니까?", Game.Log());
		Assert.Equal(1, Game.Live("ReadyUI(Clone)"));
	}

	[Fact]
	public void LobbyShowsItemsGaugesPriceAndRecordToggle()
	{
		Lobby();
		CCommon.playCnt = 3;
		// The wait lets a frame refresh the lobby from the changed play count.
		Game.Do("wait 0.1");
		Assert.Equal(("X3", "X3", "X3"), (Game.Label("itemRainbowStarQty"), Game.Label("itemUpBlockQty"), Game.Label("itemClearBlockQty")));
		// The gauge is plays over five, so 3 plays give 0.6.
		Assert.Equal(("3/5 MORE\nPLAY GAME", 0.6f), (Game.Label("playBonusItemBtnTxt"), GameObject.Find("playBonusGauge").GetComponent<UISlider>().value));
		Assert.Equal(1.0f, GameObject.Find("viewAdCoolTimeGauge").GetComponent<UISlider>().value);
		Assert.Equal("$0.99", Game.Label("iapRrice"));
		Assert.Equal((1, 0), (Game.Live("recordBtnOff"), Game.Live("recordBtnOn")));
		Game.Do("key escape");
		Assert.Equal(1, Game.Live("TitleUI(Clone)"));
	}

	[Fact]
	public void PlayBonusOnlyAtFivePlaysGrantsOneRandomItem()
	{
		Lobby();
		CCommon.playCnt = 4;
		// At 4 plays the button is disabled, so the press grants nothing and keeps the count.
		Game.Do("wait 0.1", "press OnPlayBonusBtn");
		Assert.False(Game.Enabled("playBonusItemBtn"));
		Assert.Equal((9, 4), (Items, CCommon.playCnt));
		CCommon.playCnt = 5;
		Game.Do("wait 0.1");
		Assert.True(Game.Enabled("playBonusItemBtn"));
		Game.Do("press OnPlayBonusBtn", "wait 1");
		Assert.Equal((10, 0), (Items, CCommon.playCnt));
		Assert.Contains("playCnt=0", Saved());
		// Which item is granted is random, so the assertion only asks that exactly one of the
		// three popups is fully shown.
		Assert.Single(new[] { "popItemGetRainbowStar", "popItemGetUpBlock", "popItemGetClearBlock" }, p => Popup(p) == 1.0f);
		Assert.False(Game.Enabled("playBonusItemBtn"));
	}

	[Fact]
	public void AdOnceAnHourGrantsOneOfEachItemWhenFinished()
	{
		Lobby();
		Game.Do("press OnViewAdBtn", "wait 1");
		// Each count goes from 3 to 4.
		Assert.Equal((4, 4, 4), (CCommon.itemRainbowStarQty, CCommon.itemUpBlockQty, CCommon.itemClearBlockQty));
		// The saved adtime equals the view time kept in memory.
		Assert.Contains("adtime=" + CCommon.lastADViewTime, Saved());
		Assert.Equal(1.0f, Popup("popItemGet3"));
		Assert.False(Game.Enabled("viewAdBtn"));
		Game.Do("press OnViewAdBtn");
		Assert.Equal(12, Items);

		// 59 minutes after a view the button stays disabled and after 61 it is enabled again, so
		// the cool-down falls between the two.
		CCommon.lastADViewTime = DateTime.Now.AddMinutes(-59).Ticks;
		Game.Do("wait 0.1");
		Assert.False(Game.Enabled("viewAdBtn"));
		CCommon.lastADViewTime = DateTime.Now.AddMinutes(-61).Ticks;
		Game.Do("wait 0.1");
		Assert.True(Game.Enabled("viewAdBtn"));

		// Only a finished ad grants items; skipped or failed results leave the total at 12.
		CReadyUI.HandleShowResult(ShowResult.Skipped);
		CReadyUI.HandleShowResult(ShowResult.Failed);
		Assert.Equal(12, Items);
	}

	[Fact]
	public void ItemPackGrantsNothingUnpaidAndFiveOfEachWhenPaid()
	{
		foreach(RuntimePlatform platform in new[] { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer }) {
			// Each platform gets a fresh lobby, so both start from 9 items.
			Lobby(() => Application.platform = platform);
			Game.Do("press OnIapBtn", "wait 1");
			Assert.Equal(9, Items);
			Assert.Contains(platform == RuntimePlatform.Android ? "Purchase Failed" : "Transaction Failed", Game.Log());

			AndroidInAppPurchaseManager.instance.paid = true;
			IOSInAppPurchaseManager.instance.paid = true;
			Game.Do("press OnIapBtn", "wait 1");
			// Paid, the pack adds five of each: 9 + 15 = 24, and itemUpBlockQty goes from 3 to 8.
			Assert.Equal(24, Items);
			Assert.Contains("itemUpBlockQty=8", Saved());
			Assert.Equal(1.0f, Popup("popItemGet15"));
		}
	}

	[Fact]
	public void GooglePlayConnectsShowsBoardsAndGetsAchievementsAndScore()
	{
		Lobby();
		// The one-second wait lets the Google Play connection finish before the boards are opened.
		Game.Do("wait 1", "press OnRankBtn", "press OnAchieveBtn");
		Assert.Contains("Connected!", Game.Log());
		Assert.Contains("Google Play: leaderboard YOUR_LEADERBOARD_ID", Game.Log());
		Assert.Contains("Google Play: achievements", Game.Log());

		Game.Do("press OnStartBtn", "wait 2.1");
		// A 2 by 5 block of colour 0 at the top left, so one tap clears 10 blocks, the count
		// behind the MATCH_10 unlock and the progress of 10.
		Game.SetBoard((i, j) => i < 2 && j < 5 ? 0 : 2 + (i + j) % 2);
		Game.Tap(0, 0);
		Game.Do("press OnItemUpBlockBtn");
		// The fever count is private, so it is set by reflection to reach the FEVER_4 unlock.
		typeof(CGameMode).GetField("feverCnt", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(Game.Get<CGameMode>(), 4);
		CCommon.curScore = 450000;
		// 64 seconds cover the round's 60 and the 4 before the result, when the score and
		// achievements are reported.
		Game.Do("wait 64");
		GooglePlayManager play = GooglePlayManager.instance;
		Assert.Equal((1, 10), (play.progress["YOUR_PLAY_ACHIEVEMENT_ID"], play.progress["ACHIEVEMENT_ID_BLOCK0_A"]));
		// The list is compared in order, so the order in which the unlocks are reported matters.
		Assert.Equal(new[] { "ACHIEVEMENT_ID_MATCH_10", "YOUR_ACHIEVEMENT_ID", "ACHIEVEMENT_ID_FEVER_4" }, play.unlocked);
		Assert.Equal((100, 100), (play.progress["YOUR_SCORE_ACHIEVEMENT_ID_1"], play.progress["YOUR_SCORE_ACHIEVEMENT_ID_2"]));
		// A score of 450000 reports the first two score achievements but not the third.
		Assert.False(play.progress.ContainsKey("YOUR_SCORE_ACHIEVEMENT_ID_3"));
		Assert.Equal(450000L, play.scores["YOUR_LEADERBOARD_ID"]);
	}

	[Fact]
	public void RecordedRoundGivesTheResultAThumbnailAndShareButton()
	{
		Lobby();
		Game.Do("wait 1", "press OnRecordPlayBtn", "press OnWatchReplaysBtn", "press OnShareBtn");
		Assert.Equal((1, 1), (CCommon.isRecord, Game.Live("recordBtnOn")));
		Assert.Contains("isRecord=1", Saved());
		Assert.Contains("Everyplay: replay screen", Game.Log());
		Assert.Contains("Everyplay: sharing screen", Game.Log());
		Game.Do("press OnStartBtn");
		Assert.True(Everyplay.IsRecording());

		// 66.5 seconds cover the 2 s countdown, the 60 s round and the 4 s before the result.
		Game.Do("wait 66.5");
		Assert.False(Everyplay.IsRecording());
		// Nothing scored in the round, so the metadata score is 0.
		Assert.Contains("Everyplay metadata score = 0", Game.Log());
		Assert.Equal(1, Game.Live("shareBtn"));
		Assert.Equal(2, Game.Get<CResultUI>().vidoeSpr.sprite2D.texture.width);
	}

	[Fact]
	public void ContinuingFromResultsShowsAFullScreenAdThenARandomItem()
	{
		Lobby();
		// 67.5 seconds reach the result screen and give its continue button time to enable.
		Game.Do("press OnStartBtn", "wait 67.5", "press OnContinueBtn");
		Assert.Contains("AdMob: loading interstitial", Game.Log());
		Game.Do("wait 0.1");
		Assert.Contains("AdMob: interstitial shown", Game.Log());
		// The continue also grants one random item, taking the total from 9 to 10.
		Assert.Equal((0, 10), (Game.Live("loading"), Items));

		// The result mode is forced a second time to check that continuing from it again shows no
		// ad and grants nothing.
		GameObject.Find("ModeControl").SendMessage("Set", "ResultMode");
		Game.Do("wait 1.1", "press OnContinueBtn", "wait 0.1");
		// Splitting on the message and subtracting one counts how often it was logged.
		Assert.Equal(1, Game.Log().Split("AdMob: interstitial shown").Length - 1);
		Assert.Equal(10, Items);
	}

	[Fact]
	public void ProgressSurvivesARestart()
	{
		Lobby();
		// Viewing the ad makes four of each item and starts the cool-down.
		Game.Do("press OnRecordPlayBtn", "press OnViewAdBtn", "press OnStartBtn");
		CCommon.curScore = 300;
		// Waiting to the result counts the play and records 300 as the high score.
		Game.Do("wait 66.5");

		// Prefs are kept, so the new process loads what the first round saved.
		Game.Start(keepPrefs: true);
		Game.Do("press OnNextBtn", "press OnStartBtn", "wait 0.1");
		// The ad's item and the play count, high score and record setting all come back from the
		// saved file.
		Assert.Equal(("X4", 1, 300, 1), (Game.Label("itemUpBlockQty"), CCommon.playCnt, CCommon.highScore, Game.Live("recordBtnOn")));
		Assert.False(Game.Enabled("viewAdBtn"));
	}

	[Fact]
	public void LanguageIsTheSystemsWhenNoneIsSaved()
	{
		// Each start deletes the prefs, so no language is saved and the system language decides.
		Game.Start();
		Assert.Equal(enumLanguage.english, CCommon.language);
		Game.Start(() => Application.systemLanguage = SystemLanguage.Korean);
		Assert.Equal(enumLanguage.korean, CCommon.language);
	}
}
