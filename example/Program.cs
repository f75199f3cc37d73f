// Plays Unity's part for the game's scripts: builds the scene that Unity's scene file would hold,
// runs the frames and takes the typed commands of the README from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// One frame at 60 frames a second; the wait command counts its seconds in these frames.
	/// </summary>
	const float frame = 1.0f / 60.0f;
	/// <summary>
	/// Side of a block's collider in world units, so a tap hits a block when it is within 0.355 of
	/// the block's centre on each axis.
	/// </summary>
	const float cell = 0.71f;
	// The buttons that the screens disable, by their handlers: a disabled one takes no click.
	static readonly Dictionary<string, string> buttons = new Dictionary<string, string> {
		["OnPlayBonusBtn"] = "playBonusItemBtn", ["OnViewAdBtn"] = "viewAdBtn", ["OnContinueBtn"] = "continueBtn",
		["OnItemRainbowStarBtn"] = "itemRainbowStarBtn", ["OnItemUpBlockBtn"] = "itemUpBlockBtn", ["OnItemClearBlockBtn"] = "itemClearBlockBtn",
	};

	/// <summary>
	/// Builds the scene, then runs one frame so every Start has run before any command, then reads
	/// commands until input ends or Application.Quit is called.
	/// </summary>
	public static void Main()
	{
		Build();
		Engine.Step(frame);
		string line;
		while(!Application.isQuit && (line = Console.ReadLine()) != null) {
			Run(line);
		}
	}

	public static void Build()
	{
		Application.platform = RuntimePlatform.Android;
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

		GameObject uiRoot = new GameObject("UI Root");
		CUiManager ui = uiRoot.AddComponent<CUiManager>();
		Child(uiRoot, "Camera");
		GameObject feverGauge = Child(uiRoot, "FeverGauge");
		feverGauge.AddComponent<UISlider>();
		// The screens are built as prefabs: their scripts get no Awake, and Find can't reach them
		// until something instantiates them.
		ui.TitleUI = Screen<CTitleUI>("TitleUI");
		ui.ReadyUI = Screen<CReadyUI>("ReadyUI");
		ui.GameUI = Screen<CGameUI>("GameUI");
		ui.ResultUI = Screen<CResultUI>("ResultUI");
		ui.CiUI = Screen<CCiUI>("CiUI");
		ui.GameUI.AddComponent<AudioSource>();
		// Screen made these children from CGameUI's public fields; a name with no such field makes
		// FindChild give null, and then this line throws.
		foreach(string name in new[] { "readyStart", "timeUpMsg" }) {
			ui.GameUI.transform.FindChild(name).gameObject.AddComponent<AudioSource>();
		}
		ui.GameUI.transform.FindChild("feverModeGauge").gameObject.AddComponent<UISlider>();
		// The pop-ups are ReadyUI children made from fields whose names start with popItemGet;
		// each one gets three tweened children.
		foreach(Transform pop in ui.ReadyUI.transform) {
			if(!pop.gameObject.name.StartsWith("popItemGet")) continue;
			Child(pop.gameObject, "blackBg").AddComponent<TweenAlpha>();
			Child(pop.gameObject, "Panel").AddComponent<TweenPosition>();
			Child(pop.gameObject, "ButtonBack").AddComponent<TweenPosition>();
		}

		CModeControl control = new GameObject("ModeControl").AddComponent<CModeControl>();
		Type[] modes = { typeof(CCiMode), typeof(CTitleMode), typeof(CReadyMode), typeof(CGameMode), typeof(CResultMode) };
		// Each mode object is named after its type without the leading C, so CGameMode gives
		// GameMode; only CiMode is the default.
		control.modeObject = modes.Select(type => {
			string name = type.Name.Substring(1);
			GameObject obj = new GameObject(name);
			Component mode = obj.AddComponent(type);
			// AddComponent has already run Awake, so uiManager is only there from Start on; a mode
			// type with no public uiManager field makes GetField give null, and then this line
			// throws.
			type.GetField("uiManager").SetValue(mode, ui);
			return new CModeData { name = name, gameObject = obj, isDefault = type == typeof(CCiMode) };
		}).ToArray();
		// Index 3 is CGameMode by the order of modes; its gauge sits on UI Root's FeverGauge, next
		// to the UISlider that it sets.
		control.modeObject[3].gameObject.GetComponent<CGameMode>().feverGauge = feverGauge.AddComponent<CFeverGauge>();

		new GameObject("SoundManager").AddComponent<CSoundManager>();
		new GameObject("EffectManager").AddComponent<CEffectManager>();
		new GameObject("ADManager").AddComponent<CADManager>();
		new GameObject("loading");
		new GameObject("EveryPlayHelper").AddComponent<CEveryPlayHelperClass>();

		// Blank placeholder prefabs: no art or sound.
		foreach(string sound in new[] { "Touch", "MissTouch", "ComboTouch", "LessTime", "TitleBGM", "FeverBGM" }) {
			Prefab("Sound/sndPrefab_" + sound).AddComponent<AudioSource>();
		}
		for(int set = 1; set <= 3; set++) {
			for(int colour = 0; colour < 5; colour++) {
				// Each of the three sets has five block colours, 0 to 4, with an effect prefab for
				// each colour.
				Block("Prefabs/BlockSet" + set + "/block_" + colour);
				Prefab("Prefabs/BlockSet" + set + "/effect_" + colour);
			}
			// One prefab for each enumEffect, named by the value, under the same path that
			// CEffectManager.LoadAsset loads.
			foreach(enumEffect effect in Enum.GetValues<enumEffect>()) {
				GameObject obj = Prefab("Prefabs/EffectSet" + set + "/" + effect);
				if(effect == enumEffect.guide || effect == enumEffect.finger) obj.tag = "GuideEffect";
			}
		}
		Block("Prefabs/BombBlock");
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	static GameObject Prefab(string path)
	{
		// The object is named by the last part of the path, so Prefabs/BlockSet1/block_0 gives
		// block_0; it is registered so that Resources.Load finds it by the full path.
		GameObject obj = new GameObject(path.Substring(path.LastIndexOf('/') + 1), true);
		Resources.assets[path] = obj;
		return obj;
	}

	static void Block(string path)
	{
		Prefab(path).AddComponent<BoxCollider2D>().size = new Vector2(cell, cell);
	}

	// A screen prefab: its script, and a child for each public field, of the field's type.
	static GameObject Screen<T>(string name) where T : MonoBehaviour
	{
		GameObject screen = new GameObject(name, true);
		T script = screen.AddComponent<T>();
		// DeclaredOnly leaves out fields inherited from base classes.
		foreach(FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
			GameObject child = Child(screen, field.Name);
			// A GameObject field gets the child itself; any other field gets a new component of
			// the field's type on the child.
			field.SetValue(script, field.FieldType == typeof(GameObject) ? child : child.AddComponent(field.FieldType));
		}
		return screen;
	}

	public static void Run(string line)
	{
		// A run of spaces counts as one; an empty line gives no words and reaches case null.
		string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch(word.FirstOrDefault()) {
		case null:
			break;
		case "wait":
			// Seconds are rounded to frames, so wait 0.5 gives 30 Steps; the loop stops early if
			// the game quits.
			for(int i = (int)Math.Round(Number(word[1]) * 60); i > 0 && !Application.isQuit; i--) Engine.Step(frame);
			break;
		case "tap":
			Input.mousePosition = new Vector3(Number(word[1]), Number(word[2]), 0.0f);
			// The press lasts one frame, because Step clears mouseDown at its end.
			Input.mouseDown = true;
			Engine.Step(frame);
			break;
		case "press":
			// The click runs inside the next Step, after that Step's Starts and before its
			// Updates, and is cleared after that one run.
			Engine.click = () => {
				// Only the handlers listed in buttons are checked for a disabled button; all
				// others go straight to every live behaviour.
				GameObject button = GameObject.Find(buttons.GetValueOrDefault(word[1], ""));
				if(button != null && !button.GetComponent<UIButton>().isEnabled) Console.WriteLine(word[1] + ": the button is disabled");
				else if(!Engine.Broadcast(word[1])) Console.WriteLine("No button has " + word[1]);
			};
			Engine.Step(frame);
			break;
		case "key":
			// Any second word is ignored, because Escape is the only key.
			Input.escapeUp = true;
			Engine.Step(frame);
			break;
		case "dialog":
			// Any answer but yes is taken as NO.
			AndroidDialog.Answer(word[1] == "yes" ? AndroidDialogResult.YES : AndroidDialogResult.NO);
			Engine.Step(frame);
			break;
		case "background":
			// The message goes to every live behaviour; no command sends the return from the
			// background.
			Engine.Broadcast("OnApplicationPause", true);
			Engine.Step(frame);
			break;
		case "show":
			foreach(GameObject obj in Engine.objects.Where(o => o.activeInHierarchy && o.transform.parent == null).ToList()) {
				Show(obj, "");
			}
			break;
		default:
			Console.WriteLine("Commands: wait S, tap X Y, press NAME, key escape, dialog yes|no, background, show");
			break;
		}
	}

	static float Number(string text)
	{
		// Invariant culture, so a dot is the decimal mark whatever the machine's settings.
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	static void Show(GameObject obj, string indent)
	{
		// Each level is indented two more spaces and only active children are followed; objects
		// with a collider, the blocks, also show their world position.
		string line = indent + obj.name;
		if(obj.GetComponent<BoxCollider2D>() != null) {
			Vector3 p = obj.transform.position;
			line += string.Format(CultureInfo.InvariantCulture, " at {0:0.00} {1:0.00}", p.x, p.y);
		}
		if(obj.GetComponent<UILabel>() is UILabel label) line += " \"" + label.text?.Replace("\n", " ") + "\"";
		if(obj.GetComponent<UISlider>() is UISlider slider) line += string.Format(CultureInfo.InvariantCulture, " value {0:0.00}", slider.value);
		if(obj.GetComponent<UIButton>() is UIButton button) line += button.isEnabled ? " enabled" : " disabled";
		if(obj.GetComponent<UITweener>() is UITweener tween) line += string.Format(CultureInfo.InvariantCulture, " tween {0:0.00}", tween.factor);
		Console.WriteLine(line);
		foreach(Transform child in obj.transform) {
			if(child.gameObject.activeSelf) Show(child.gameObject, indent + "  ");
		}
	}
}
