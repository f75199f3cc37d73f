/*
 * Tap scoring and the round's rules: group size and combos, fever, the bomb gauge, the three items
 * and their saving, the hint, shuffling a dead board, the clock, pause and the result screen. Each
 * test starts a fresh round, lays out a known board with Game.SetBoard, taps cells or presses
 * buttons, and compares the score against Score or checks which block objects were destroyed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RoundTests
{
	// Colour value x count x size rate, then x combo rate.
	static int Score(int value, int count, int combo)
	{
		// Colour 0 is worth 10 and colour 1 is worth 20. Score(10, 3, 1) is 30 × 1.0 = 30, then ×
		// 1.3 = 39; Score(10, 4, 2) is 44, then × 1.6 = 70 after truncation.
		return (int)((int)(value * count * (1.0f + 0.1f * (count - 3))) * (1.0f + 0.3f * combo));
	}

	// Colours 2 and 3 in a checkerboard, and a group of colour 0 at the bottom that keeps the board
	// from being shuffled.
	static int Checker(int i, int j)
	{
		// Neighbouring checker cells always differ, so the three colour-0 cells in the bottom row
		// are the only group.
		return j == 9 && i >= 1 && i <= 3 ? 0 : 2 + (i + j) % 2;
	}

	static CGameMode Mode { get { return Game.Get<CGameMode>(); } }

	static GameObject[] Blocks()
	{
		// Flattening [column, row] gives index k = column × 10 + row.
		return Game.Field<GameObject[,]>(Mode, "blockObj").Cast<GameObject>().ToArray();
	}

	[Fact]
	public void TapClearsAGroupAndMissesASmallerOne()
	{
		Game.Start();
		// 1.9 seconds is still inside the 2 s countdown, so the first tap below must be ignored.
		Game.Do("press OnNextBtn", "press OnStartBtn", "press OnStartBtn", "wait 1.9");
		// A new board uses only colours 0 to 3.
		Assert.True(Game.Board.Cast<byte>().All(c => c < 4));
		Game.SetBoard((i, j) => i == 0 && j < 3 ? 0 : Checker(i, j));
		Game.Tap(0, 0);
		Assert.Equal(0, CCommon.curScore);

		Game.Do("wait 0.2");
		// 2.1 seconds in, the same tap clears the three colour-0 cells of column 0: score 39 at
		// combo 1.
		Game.Tap(0, 0);
		Assert.Equal(Score(10, 3, 1), CCommon.curScore);
		Assert.Equal(1, Game.Board[0, 2]);
		Assert.Equal(1, Game.Live("sndPrefab_Touch(Clone)"));
		Game.Do("wait 1");
		Assert.Equal(70, Blocks().Count(b => b != null && b.activeInHierarchy));
		// The top row sits at y 2.695, so below 2.8 means every refill block has dropped into the
		// board.
		Assert.True(Blocks().All(b => b.transform.position.y < 2.8f));

		Game.SetBoard(Checker);
		// A lone checker block is a miss: the score stays, the combo resets and the miss sound
		// plays.
		Game.Tap(3, 3);
		Assert.Equal((Score(10, 3, 1), 0), (CCommon.curScore, CCommon.curCombo));
		Assert.Equal(1, Game.Live("sndPrefab_MissTouch(Clone)"));
	}

	[Fact]
	public void ScoreCountsColourSizeAndComboWithinThreeSeconds()
	{
		Game.Start();
		Game.Round();
		// Five of colour 1 in column 0 and four of colour 0 in column 6.
		Game.SetBoard((i, j) => i == 0 && j < 5 ? 1 : i == 6 && j < 4 ? 0 : Checker(i, j));
		Game.Tap(0, 0);
		Assert.Equal(Score(20, 5, 1), CCommon.curScore);
		Game.Do("wait 2.9");
		Game.Tap(6, 0);
		// The second tap 2.9 s after the first counts as combo 2: 156 + 70 = 226.
		Assert.Equal(Score(20, 5, 1) + Score(10, 4, 2), CCommon.curScore);
		// The bomb gauge takes the same points as the score.
		Assert.Equal(Score(20, 5, 1) + Score(10, 4, 2), (int)CCommon.bombGuage);
		Game.Do("wait 3.1");
		Assert.Equal(0, CCommon.curCombo);
	}

	[Fact]
	public void FullFeverGaugeGivesFiveSecondsOfDoubleScoreWithNeighbours()
	{
		Game.Start();
		Game.Round();
		Game.SetBoard((i, j) => i == 0 && j < 3 ? 0 : i == 6 && j > 6 ? 1 : Checker(i, j));
		// The 39 points from the next tap are more than enough to fill the gauge from 97.
		CCommon.feverValue = 97.0f;
		Game.Tap(0, 0);
		Assert.Equal(Score(10, 3, 1), CCommon.curScore);
		Assert.True(CCommon.isFeverMode);
		Assert.Equal(1, Game.Live("sndPrefab_FeverBGM(Clone)"));
		Assert.False(GameObject.Find("GameUI(Clone)").GetComponent<AudioSource>().isPlaying);
		float time = Game.Field<float>(Mode, "gameTime");

		// Column 6, rows 7 to 9, colour 1: scored at combo 2 and doubled during fever.
		Game.Tap(6, 7);
		// The group's four neighbours (colours 2, 3, 2, 2) are cleared too, each for its colour value.
		Assert.Equal(Score(10, 3, 1) + Score(20, 3, 2) * 2 + 40 + 80 + 40 + 40, CCommon.curScore);
		// Seven effects: the three cleared blocks and their four neighbours.
		Assert.Equal(7, Game.Live("destroyBlockFever(Clone)"));
		Game.Do("wait 4.8");
		Assert.True(CCommon.isFeverMode);
		// During fever the round clock does not run.
		Assert.Equal(time, Game.Field<float>(Mode, "gameTime"));
		Game.Do("wait 0.2");
		// Fever ends after five seconds, and the round's music and clock start again.
		Assert.False(CCommon.isFeverMode);
		Assert.Equal(0, Game.Live("sndPrefab_FeverBGM(Clone)"));
		Assert.True(GameObject.Find("GameUI(Clone)").GetComponent<AudioSource>().isPlaying);
		Assert.True(Game.Field<float>(Mode, "gameTime") < time);
	}

	[Fact]
	public void FullBombGaugePlacesABombThatClearsItsThreeByThree()
	{
		Game.Start();
		Game.Round();
		Game.SetBoard((i, j) => i == 3 && j < 3 ? 0 : Checker(i, j));
		// 990 + 39 goes past 1000, so the tap also places a bomb.
		CCommon.bombGuage = 990.0f;
		Game.Tap(3, 0);
		Assert.Equal(9, Game.Board[3, 0]);
		// The gauge keeps what goes over 1000: 990 + 39 − 1000 = 29.
		Assert.Equal(990 + Score(10, 3, 1) - 1000, CCommon.bombGuage);
		Assert.Equal(1, Game.Live("BombBlock(Clone)"));

		Game.Do("wait 1");
		Game.SetBoard((i, j) => i == 3 && j == 5 ? 9 : Checker(i, j));
		GameObject[] before = Blocks();
		int score = CCommon.curScore;
		Game.Tap(3, 5);
		for(int k = 0; k < 70; k++) {
			// Cleared cells are those within one column and one row of the bomb at (3, 5), nine in
			// all.
			Assert.Equal(Math.Abs(k / 10 - 3) <= 1 && Math.Abs(k % 10 - 5) <= 1, before[k] == null);
		}
		// 1000, and three times each cleared block's colour value: four of colour 2, four of colour 3.
		Assert.Equal(score + 1000 + 4 * 120 + 4 * 240, CCommon.curScore);
	}

	[Fact]
	public void ItemsClearRowsRaiseColoursAndClearOneColour()
	{
		Game.Start();
		Game.Round();
		Game.SetBoard(Checker);
		GameObject[] before = Blocks();
		Game.Do("press OnItemRainbowStarBtn");
		// The star clears rows 2 to 8 in every column: 49 blocks.
		for(int k = 0; k < 70; k++) Assert.Equal(k % 10 >= 2 && k % 10 <= 8, before[k] == null);
		// Of the 49, 25 are colour 2 (even column + row) at 3 × 40 and 24 are colour 3 at 3 × 80,
		// plus 1000.
		Assert.Equal(1000 + 25 * 120 + 24 * 240, CCommon.curScore);

		Game.Do("wait 1");
		Game.SetBoard((i, j) => i == 0 && j == 9 ? 4 : 0);
		Game.Do("press OnItemUpBlockBtn");
		// Every checked cell reads 1 afterwards, the colour-4 cell at (0, 9) included; cell (0, 0)
		// is not checked.
		for(int k = 1; k < 70; k++) Assert.Equal(1, Game.Board[k / 10, k % 10]);

		Game.Do("wait 1");
		// Columns 0 to 4 hold colours 0 to 4, and columns 5 and 6 repeat colours 0 and 1.
		Game.SetBoard((i, j) => i % 5);
		before = Blocks();
		Game.Do("press OnItemClearBlockBtn");
		// The cleared colour is not fixed, so it is found from which of the first five columns
		// lost its top block.
		int colour = Enumerable.Range(0, 5).Single(c => before[c * 10] == null);
		for(int k = 0; k < 70; k++) Assert.Equal(k / 10 % 5 == colour, before[k] == null);
	}

	[Fact]
	public void ItemUseSavesAndAtZeroItsButtonIsDisabled()
	{
		Game.Start();
		Game.Round();
		CCommon.itemUpBlockQty = 1;
		Game.Do("press OnItemUpBlockBtn");
		Assert.Equal(0, CCommon.itemUpBlockQty);
		Assert.Contains("itemUpBlockQty=0", File.ReadAllText(PlayerPrefs.path));
		Assert.False(Game.Enabled("itemUpBlockBtn"));
		Assert.Equal("X0", Game.Label("itemUpBlockQty"));

		int score = CCommon.curScore;
		Game.Do("press OnItemUpBlockBtn");
		// With none left, the press neither changes the count nor scores.
		Assert.Equal((0, score), (CCommon.itemUpBlockQty, CCommon.curScore));
	}

	[Fact]
	public void HintAfterThreeSecondsAndShuffleOfADeadBoard()
	{
		Game.Start();
		Game.Round();
		// A colour-1 group in column 4 besides the checker's own group, so the board has a move to
		// hint at.
		Game.SetBoard((i, j) => i == 4 && j > 6 ? 1 : Checker(i, j));
		Game.Do("wait 2.8");
		Assert.Equal(0, Game.Live("finger(Clone)"));
		Game.Do("wait 0.2");
		// The hint appears three seconds into the round: three guide marks and one finger.
		Assert.Equal((3, 1), (Game.Live("guide(Clone)"), Game.Live("finger(Clone)")));

		// Neighbours differ by 1 mod 4 across and by 2 down, so no two adjacent cells match and
		// the board is dead.
		Game.SetBoard((i, j) => (i + 2 * j) % 4);
		Game.Tap(0, 0);
		// Above 1.9 is higher than any row below row 1 (y 1.985), so every block has been moved up
		// out of place.
		Assert.True(Blocks().All(b => b.transform.position.y > 1.9f));
	}

	[Fact]
	public void SixtySecondClockBeepsItsLastFiveAndGivesTheResultFourSecondsAfter()
	{
		Game.Start();
		Game.Round();
		// Round already waited 2.1 s, so 54.9 s of the round have run and 5.1 s remain.
		Game.Do("wait 54.8");
		Assert.Equal("5", Game.Label("time"));
		HashSet<GameObject> beeps = new HashSet<GameObject>();
		// 312 frames are 5.2 seconds; the set counts each beep object once however many frames it
		// lives.
		for(int frame = 0; frame < 312; frame++) {
			Engine.Step(1.0f / 60.0f);
			beeps.UnionWith(Engine.objects.Where(o => o.name == "sndPrefab_LessTime(Clone)"));
		}
		Assert.Equal(5, beeps.Count);
		Assert.Equal(1, Game.Live("timeUpMsg"));
		// The result follows four seconds after time up: still the round at 3.8 s, the result by
		// 4.0 s.
		Game.Do("wait 3.8");
		Assert.Equal(1, Game.Live("GameUI(Clone)"));
		Game.Do("wait 0.2");
		Assert.Equal(1, Game.Live("ResultUI(Clone)"));
	}

	[Fact]
	public void PauseStopsTimeAndMusicUntilResumeAndHomeGoesToTheLobby()
	{
		Game.Start();
		Game.Round();
		AudioSource music = GameObject.Find("GameUI(Clone)").GetComponent<AudioSource>();
		// The pause button, the escape key and going to the background each pause the round.
		foreach(string pause in new[] { "press OnPauseBtn", "key escape", "background" }) {
			Game.Do(pause, "wait 0.1");
			float time = Game.Field<float>(Mode, "gameTime");
			Game.Do("wait 1");
			Assert.Equal(time, Game.Field<float>(Mode, "gameTime"));
			Assert.Equal(1, Game.Live("pausePanel"));
			Assert.False(music.isPlaying);
			Game.Do("press OnResumeBtn", "wait 0.1");
			Assert.Equal(0, Game.Live("pausePanel"));
			Assert.True(music.isPlaying && Game.Field<float>(Mode, "gameTime") < time);
		}

		Everyplay.StartRecording();
		// Leaving from the pause panel stops the recording and puts time scale back to 1.
		Game.Do("press OnPauseBtn", "press OnHomeBtn");
		Assert.Equal(1, Game.Live("ReadyUI(Clone)"));
		Assert.False(Everyplay.IsRecording());
		Assert.Equal(1.0f, Time.timeScale);
	}

	[Fact]
	public void ResultShowsScoresCountsAPlayAndContinuesAfterOneSecond()
	{
		Game.Start();
		CCommon.highScore = 500;
		Game.Round();
		CCommon.curScore = 777;
		// Steps frames until the result appears, at most 4000.
		for(int frame = 0; frame < 4000 && Game.Live("ResultUI(Clone)") == 0; frame++) Engine.Step(1.0f / 60.0f);
		// Pressed straight away, continue does nothing: the button is disabled for the first
		// second.
		Game.Do("press OnContinueBtn");
		Assert.Equal(1, Game.Live("ResultUI(Clone)"));
		// 777 beats the high score of 500, so both labels show 777, the new best is saved and the
		// play is counted.
		Assert.Equal(("777", "777", 1), (Game.Label("curScore"), Game.Label("highScore"), CCommon.playCnt));
		Assert.Contains("highScore=777", File.ReadAllText(PlayerPrefs.path));
		Assert.False(Game.Enabled("continueBtn"));
		Game.Do("wait 1.1");
		Assert.True(Game.Enabled("continueBtn"));
		Game.Do("press OnContinueBtn");
		Assert.Equal(1, Game.Live("ReadyUI(Clone)"));

		// Showing the result again keeps the saved best, and escape from it returns to the lobby.
		GameObject.Find("ModeControl").SendMessage("Set", "ResultMode");
		Game.Do("wait 0.1");
		Assert.Equal("777", Game.Label("highScore"));
		Game.Do("key escape");
		Assert.Equal(1, Game.Live("ReadyUI(Clone)"));
	}
}
