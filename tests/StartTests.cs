/*
 * Start-up behaviour: saving and loading progress, the readme's printed scene dumps, the
 * three-second splash, and reloading a round. Each test starts a fresh game through Game.Start,
 * passing keepPrefs where the saved file has to carry over into the next start.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void SaveThenLoadKeepsProgressAdTimeAndLanguage()
	{
		Game.Start();
		CCommon.highScore = 1234;
		CCommon.playCnt = 4;
		CCommon.itemRainbowStarQty = 7;
		CCommon.itemUpBlockQty = 0;
		CCommon.itemClearBlockQty = 2;
		CCommon.isRecord = 1;
		CCommon.language = enumLanguage.korean;
		CCommon.Save();
		// The ad time is written as a string and read back as the long 5000.
		PlayerPrefs.SetString("adtime", "5000");
		PlayerPrefs.Save();

		Game.Start(keepPrefs: true);
		Assert.Equal((1234, 4, 7, 0, 2, 1, 5000L), (CCommon.highScore, CCommon.playCnt, CCommon.itemRainbowStarQty,
			CCommon.itemUpBlockQty, CCommon.itemClearBlockQty, CCommon.isRecord, CCommon.lastADViewTime));
		Assert.Equal(enumLanguage.korean, CCommon.language);
	}

	[Fact]
	public void ReadmeLinesPrintSplashTitleLobbyAndBoard()
	{
		Game.Start();
		Game.Do("show", "wait 4", "show", "press OnStartBtn", "wait 0.1", "show", "press OnStartBtn", "wait 3", "show");
		// Each show dump contains "Main Camera", so part 0 is the text before the first dump and
		// parts 1 to 4 are the four dumps.
		string[] shows = Game.Log().Split("Main Camera");
		Assert.Contains("CiUI(Clone)", shows[1]);
		Assert.Contains("TitleUI(Clone)", shows[2]);
		Assert.Contains("ReadyUI(Clone)", shows[3]);
		Assert.Contains("GameUI(Clone)", shows[4]);
		// 70 block lines: one per cell of the 7 by 10 board.
		Assert.Equal(70, shows[4].Split('\n').Count(l => l.StartsWith("block_")));
	}

	[Fact]
	public void SplashShowsThreeSecondsThenTitleWithMusic()
	{
		Game.Start();
		Game.Do("wait 2.9");
		Assert.Equal(1, Game.Live("CiUI(Clone)"));
		Game.Do("wait 0.2");
		Assert.Equal((0, 1), (Game.Live("CiUI(Clone)"), Game.Live("TitleUI(Clone)")));
		Assert.True(GameObject.Find("sndPrefab_TitleBGM(Clone)").GetComponent<AudioSource>().isPlaying);

		Game.Start();
		// The next button skips the splash at once.
		Game.Do("press OnNextBtn");
		Assert.Equal(1, Game.Live("TitleUI(Clone)"));
	}

	[Fact]
	public void ReloadStartsTheRoundAfresh()
	{
		Game.Start();
		Game.Round();
		Game.Do("wait 5");
		GameObject[] old = Game.Field<GameObject[,]>(Game.Get<CGameMode>(), "blockObj").Cast<GameObject>().ToArray();
		GameObject oldUI = GameObject.Find("GameUI(Clone)");
		CCommon.curScore = 500;

		Game.Do("press Reload");
		Assert.Equal(60.0f, Game.Field<float>(Game.Get<CGameMode>(), "gameTime"));
		Assert.Equal(0, CCommon.curScore);
		// Unity's equality treats destroyed objects as null, so every old block and the old UI
		// were destroyed.
		Assert.True(old.All(b => b == null) && oldUI == null);
		Assert.Equal(70, Engine.objects.Count(o => o.name.StartsWith("block_") && o.activeInHierarchy));
		Game.Do("wait 5");
		// Five seconds after the reload, the first 2 are the new countdown, so 3 s have run: 57
		// left, and the gauge is 57 / 60 = 0.95, checked to 2 decimals.
		Assert.Equal("57", Game.Label("time"));
		Assert.Equal(0.95f, GameObject.Find("timeGauge").GetComponent<UISlider>().value, 2);
	}
}
