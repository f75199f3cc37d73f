/*
 * Drives the example game in-process for xUnit tests, with parallel runs turned off because every
 * test shares the game's static state and the console. Game.Start puts back every writable static
 * field captured once at type load, points PlayerPrefs at a temp file, seeds the random generator,
 * captures console output, builds the scene and steps one frame. Tests then send text commands
 * through Do and read the scene back with the lookup helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the example's scene as a fresh process would, and plays it with the typed commands.
static class Game
{
	static readonly string prefs = Path.Combine(Path.GetTempPath(), "game-tests-playerprefs.txt");
	/// <summary>
	/// Runs once during type initialization, so these are the values before any test has changed a
	/// static field.
	/// </summary>
	static readonly List<(FieldInfo field, object value)> initial = Snapshot();
	static StringWriter log;

	static List<(FieldInfo, object)> Snapshot()
	{
		Type[] types = typeof(CCommon).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters).ToArray();
		// Forces each static constructor first, so the captured values are the ones the process
		// would begin with.
		foreach(Type t in types) RuntimeHelpers.RunClassConstructor(t.TypeHandle);
		// Only writable static fields are kept, since constants and readonly fields cannot be put
		// back.
		return types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToList();
	}

	// The static state as the process began (collections empty), then the scene and its first frame.
	public static void Start(Action setup = null, bool keepPrefs = false)
	{
		foreach((FieldInfo field, object value) in initial) {
			// Arrays are cloned and collections replaced by a new empty instance of the same type,
			// so one test's contents never reach the next.
			field.SetValue(null, value is Array a ? a.Clone() : value is ICollection ? Activator.CreateInstance(value.GetType()) : value);
		}
		// Without keepPrefs the saved file is removed, so loading on the first frame sees nothing
		// saved.
		if(!keepPrefs) File.Delete(prefs);
		PlayerPrefs.path = prefs;
		// A fixed seed makes random choices repeat from run to run.
		UnityEngine.Random.InitState(7);
		log = new StringWriter();
		Console.SetOut(log);
		Program.Build();
		// Runs after the scene is built but before the first frame, so the values it sets are in
		// place when that frame runs.
		setup?.Invoke();
		Engine.Step(1.0f / 60.0f);
	}

	public static void Do(params string[] commands)
	{
		foreach(string command in commands) Program.Run(command);
	}

	public static string Log()
	{
		return log.ToString();
	}

	public static T Get<T>()
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	public static T Field<T>(object obj, string name)
	{
		return (T)obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(obj);
	}

	public static string Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	public static bool Enabled(string name)
	{
		return GameObject.Find(name).GetComponent<UIButton>().isEnabled;
	}

	// From the title into a round, past its 2 s countdown.
	public static void Round()
	{
		// The first press skips the splash, the second leaves the title and the third leaves the
		// lobby.
		Do("press OnNextBtn", "press OnStartBtn", "press OnStartBtn", "wait 2.1");
	}

	// The round's colours, [column, row]; row 0 is the top.
	public static byte[,] Board { get { return Field<byte[,]>(Get<CGameMode>(), "block"); } }

	public static void SetBoard(Func<int, int, int> colour)
	{
		// Writes through the array the property returns, so it changes the live round: 7 columns
		// by 10 rows.
		for(int i = 0; i < 7; i++) for(int j = 0; j < 10; j++) Board[i, j] = (byte)colour(i, j);
	}

	public static void Tap(int i, int j)
	{
		// Maps a cell to world space with a 0.71 pitch, so cell (3, 5) is tapped at x 0, y -0.855;
		// invariant culture keeps the decimal point a dot.
		Do(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", i * 0.71f - 2.13f, 2.695f - j * 0.71f));
	}

	public static int Live(string name)
	{
		// Counts only active objects, so hidden or pooled objects with the same name are left out.
		return Engine.objects.Count(o => o.name == name && o.activeInHierarchy);
	}
}
