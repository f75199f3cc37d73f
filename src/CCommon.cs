/*
 * Holds the game's shared static state: the current round's score, combo, fever and bomb gauge,
 * and the player's progress, which Save writes to PlayerPrefs and Load reads back. The enums name
 * the languages, item packs, screens and item pop-ups.
 */
using UnityEngine;

public enum enumLanguage
{
	korean,
	english,
	none = 9999,
};

public enum enumIAP
{
	Item5,
	Item20,
	Item50,
	Item100,
	Item250,
	Item500,
};

public enum UiMode
{
	UM_TITLE,
	UM_READY,
	UM_GAME,
	UM_RESULT,
	UM_CI,
};

public enum EnumPopType
{
	PT_RAINBOW,
	PT_UPBLOCK,
	PT_CLEARBLOCK,
	PT_ITEM3,
	PT_ITEM15,
};

public class CCommon
{
	public static enumLanguage language = enumLanguage.none;

	// round
	public static bool isFeverMode;
	public static float feverValue;
	public static float feverTime;
	public static int curScore;
	public static int curCombo;
	public static bool isPaused;
	public static float bombGuage;
	// Score that brings a bomb: a few clears of four or five blocks.
	public const float bombGuageMax = 1000.0f;

	// saved
	public static int highScore;
	public static int playCnt;
	public static int itemRainbowStarQty;
	public static int itemUpBlockQty;
	public static int itemClearBlockQty;
	public static int isRecord;
	public static long lastADViewTime;

	public static bool iapSuccess;
	public static bool showFullAD;
	public static Texture2D thumbnailTex;
	/// <summary>
	/// Six slots, one for each enumIAP pack.
	/// </summary>
	public static string[] iapInfoPrice = new string[6];

	public static void Save()
	{
		PlayerPrefs.SetInt("highScore", highScore);
		PlayerPrefs.SetInt("playCnt", playCnt);
		PlayerPrefs.SetInt("itemRainbowStarQty", itemRainbowStarQty);
		PlayerPrefs.SetInt("itemUpBlockQty", itemUpBlockQty);
		PlayerPrefs.SetInt("itemClearBlockQty", itemClearBlockQty);
		PlayerPrefs.SetInt("isRecord", isRecord);
		PlayerPrefs.SetInt("language", (int)language);
		PlayerPrefs.Save();
	}

	// A new player starts with 3 of each item. The ad time is written by CReadyUI as "adtime".
	public static void Load()
	{
		highScore = PlayerPrefs.GetInt("highScore", 0);
		playCnt = PlayerPrefs.GetInt("playCnt", 0);
		itemRainbowStarQty = PlayerPrefs.GetInt("itemRainbowStarQty", 3);
		itemUpBlockQty = PlayerPrefs.GetInt("itemUpBlockQty", 3);
		itemClearBlockQty = PlayerPrefs.GetInt("itemClearBlockQty", 3);
		isRecord = PlayerPrefs.GetInt("isRecord", 0);
		// With no saved value, the current language is kept, and that is none until something sets
		// it.
		language = (enumLanguage)PlayerPrefs.GetInt("language", (int)language);
		// Kept as a string because PlayerPrefs has no long; Save doesn't write it.
		lastADViewTime = long.Parse(PlayerPrefs.GetString("adtime", "0"));
	}
}
