// Stand-in for the Unity engine (UnityEngine), which can't be had here: only the members the game's
// scripts, the example host and the tests call. Engine.Step runs one frame the way Unity's player loop
// would: Start, the host's click, Update, due Invokes, coroutines, the plugins' callbacks, then the
// Destroys that are due.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		class Timer { public Object target; public string method; public float time; }

		public static List<GameObject> objects = new List<GameObject>();
		static List<Timer> invokes = new List<Timer>();
		static List<Timer> destroys = new List<Timer>();
		static List<IEnumerator> coroutines = new List<IEnumerator>();
		static List<Action> later = new List<Action>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		// The host's click: handled in the next frame after its Starts, as NGUI's camera does in its Update.
		public static Action click;

		public static void Step(float dt)
		{
			// Unity's smoothDeltaTime is a smoothed average of frame times; here it is exactly the
			// step, scaled by timeScale.
			Time.smoothDeltaTime = dt * Time.timeScale;
			List<Behaviour> live = LiveBehaviours();
			foreach(Behaviour b in live.Where(Runs).Where(b => !b.started)) {
				b.started = true;
				Call(b, "Start");
			}
			click?.Invoke();
			click = null;
			foreach(Behaviour b in live.Where(b => b.started && Runs(b))) Call(b, "Update");
			foreach(Timer t in Due(invokes)) Call((Behaviour)t.target, t.method);
			// Every coroutine advances once per frame whatever it yields, so a WaitForSeconds ends
			// at the next frame; Unity waits, and it stops the coroutines of a destroyed or
			// deactivated object, which go on here.
			foreach(IEnumerator e in coroutines.ToList()) {
				if(!e.MoveNext()) coroutines.Remove(e);
			}
			List<Action> actions = later.ToList();
			later.Clear();
			foreach(Action a in actions) a();
			foreach(Timer t in Due(destroys)) Kill(t.target);
			Input.mouseDown = false;
			Input.escapeUp = false;
		}

		static bool Runs(Behaviour b)
		{
			return b.enabled && b.gameObject.activeInHierarchy;
		}

		static List<Timer> Due(List<Timer> timers)
		{
			foreach(Timer t in timers) t.time -= Time.smoothDeltaTime;
			List<Timer> due = timers.Where(t => t.time <= 0.0f).ToList();
			timers.RemoveAll(due.Contains);
			return due;
		}

		public static List<Behaviour> LiveBehaviours()
		{
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<Behaviour>().ToList();
		}

		// Calls every live behaviour's method of that name; true when one had it.
		public static bool Broadcast(string method, object value = null)
		{
			bool received = false;
			foreach(Behaviour b in LiveBehaviours()) received |= Call(b, method, value);
			return received;
		}

		internal static bool Call(Behaviour b, string method, object value = null)
		{
			Type type = b.GetType();
			if(!methods.TryGetValue((type, method), out MethodInfo m)) {
				for(Type t = type; m == null && t != null; t = t.BaseType) {
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
				}
				methods[(type, method)] = m;
			}
			if(m == null || b.destroyed) return false;
			object result = m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 1 ? new[] { value } : null, null);
			if(result is IEnumerator e && e.MoveNext()) coroutines.Add(e);
			return true;
		}

		internal static void Invoke(Behaviour b, string method, float time)
		{
			invokes.Add(new Timer { target = b, method = method, time = time });
		}

		internal static void Destroy(Object obj, float time)
		{
			destroys.Add(new Timer { target = obj, time = time });
		}

		// Runs an outside library's callback at the next frame, as a device answers later.
		internal static void Later(Action action)
		{
			later.Add(action);
		}

		static void Kill(Object obj)
		{
			if(!obj) return;
			if(obj is GameObject go) {
				foreach(Transform child in go.transform.children.ToList()) Kill(child.gameObject);
				foreach(Behaviour b in go.components.OfType<Behaviour>().ToList()) Call(b, "OnDestroy");
				foreach(Component c in go.components) c.destroyed = true;
				go.transform.parent = null;
				objects.Remove(go);
			}
			obj.destroyed = true;
		}
	}

	public class Object
	{
		public string name;
		internal bool destroyed;

		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public static bool operator ==(Object a, Object b) { return Dead(a) ? Dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object other && this == other; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static T FindObjectOfType<T>()
		{
			return Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
		}

		// Copies the object with its children and components; references inside the copy point at
		// the copied parts.
		public static Object Instantiate(Object original)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = Copy((GameObject)original, null, map);
			copy.name = original.name + "(Clone)";
			foreach(Component c in map.Values.OfType<Component>()) {
				for(Type t = c.GetType(); t != typeof(Object); t = t.BaseType) {
					foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						object value = f.GetValue(c);
						if(value is Object && map.TryGetValue(value, out object mapped)) f.SetValue(c, mapped);
					}
				}
			}
			// Awake runs on every copied behaviour, inactive ones too; Unity runs Awake only on
			// objects that are active in the hierarchy.
			foreach(Behaviour b in map.Values.OfType<Behaviour>().ToList()) Engine.Call(b, "Awake");
			return copy;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = (GameObject)Instantiate(original);
			// Only the position is set; Unity also applies the rotation.
			copy.transform.position = position;
			return copy;
		}

		static GameObject Copy(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.SetActive(src.activeSelf);
			go.transform.parent = parent;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localScale = src.transform.localScale;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach(Component c in src.components.Skip(1)) {
				Component copy = (Component)c.MemberwiseClone();
				copy.gameObject = go;
				if(copy is Behaviour b) b.started = false;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach(Transform child in src.transform.children) Copy(child.gameObject, go.transform, map);
			return go;
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0.0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if(obj) Engine.Destroy(obj, t);
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		internal List<Component> components = new List<Component>();
		public Transform transform;
		bool prefab;

		// A prefab stays out of the scene: not found, not updated, until it is instantiated.
		public GameObject(string name, bool prefab = false)
		{
			this.name = name;
			this.prefab = prefab;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy {
			get { return !destroyed && activeSelf && (transform.parent == null ? !prefab : transform.parent.gameObject.activeInHierarchy); }
		}

		bool inPrefab {
			get { return transform.parent == null ? prefab : transform.parent.gameObject.inPrefab; }
		}

		/// <summary>
		/// No OnEnable or OnDisable is called, unlike Unity.
		/// </summary>
		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			// Unity delays Awake for a component added to an inactive object until that object is
			// activated; here any object outside a prefab gets Awake at once.
			if(c is Behaviour b && !inPrefab) Engine.Call(b, "Awake");
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(type.IsInstanceOfType);
		}

		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			if(activeInHierarchy) {
				foreach(Behaviour b in components.OfType<Behaviour>().ToList()) received |= Engine.Call(b, methodName, value);
			}
			// Unity reports a missing receiver as an error; here it is only logged.
			if(!received) Debug.Log("SendMessage " + methodName + " has no receiver on " + name);
		}

		public static GameObject Find(string name)
		{
			return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		internal bool started;
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time)
		{
			Engine.Invoke(this, methodName, time);
		}

		public void StartCoroutine(string methodName, object value)
		{
			Engine.Call(this, methodName, value);
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1.0f, 1.0f, 1.0f);

		public Vector3 position {
			// Positions are only added: Unity also applies the parent's rotation and scale, which
			// are ignored here.
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		// Setting the parent keeps the world position, as Unity does.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = p;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToList().GetEnumerator();
		}

		public Transform FindChild(string name)
		{
			// Only a direct child's name matches; Unity's Find also takes a path such as a/b.
			return children.FirstOrDefault(c => c.gameObject.name == name);
		}
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
	}

	public struct Quaternion
	{
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Color
	{
		public float r, g, b;
		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Time
	{
		public static float smoothDeltaTime;
		public static float timeScale = 1.0f;
	}

	public enum KeyCode { Escape }

	// The host sets a press or the Escape key going up for the next frame.
	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool mouseDown;
		public static bool escapeUp;

		public static bool GetMouseButtonDown(int button) { return mouseDown && button == 0; }
		public static bool GetKeyUp(KeyCode key) { return escapeUp && key == KeyCode.Escape; }
	}

	public enum RuntimePlatform { WindowsEditor, Android, IPhonePlayer }
	public enum SystemLanguage { English, Korean }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static int targetFrameRate;
		public static bool isQuit;

		public static void Quit() { isQuit = true; }
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static void InitState(int seed) { random = new System.Random(seed); }
		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	// Serves what the host registered under a path.
	public static class Resources
	{
		public static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static Object Load(string path) { return assets.GetValueOrDefault(path); }
	}

	// Keeps its values in a file, read at first use and written by Save.
	public static class PlayerPrefs
	{
		public static string path = "playerprefs.txt";
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values {
			get {
				if(values == null) {
					values = new Dictionary<string, string>();
					if(File.Exists(path)) {
						foreach(string line in File.ReadAllLines(path)) values[line.Split('=')[0]] = line.Substring(line.IndexOf('=') + 1);
					}
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
		public static string GetString(string key, string defaultValue) { return Values.GetValueOrDefault(key, defaultValue); }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void Save() { File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value)); }
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		// The first live box around its object's position that holds the point.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			// The direction is ignored and only the given point is tested, against a box that
			// ignores scale and offset; Unity casts a ray along the direction.
			foreach(BoxCollider2D box in Engine.LiveBehaviours().OfType<BoxCollider2D>()) {
				Vector3 p = box.transform.position;
				if(box.enabled && Math.Abs(origin.x - p.x) <= box.size.x / 2 && Math.Abs(origin.y - p.y) <= box.size.y / 2) {
					return new RaycastHit2D { collider = box };
				}
			}
			return new RaycastHit2D();
		}
	}

	// The stand-in's screen is in world units.
	public class Camera : Behaviour
	{
		public static Camera main {
			get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(); }
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying;

		/// <summary>
		/// Every AudioSource plays from Awake; Unity plays on awake only when playOnAwake is set
		/// and a clip is given.
		/// </summary>
		void Awake() { isPlaying = true; }
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
	}

	public class Texture2D : Object
	{
		public int width, height;
	}

	public class Sprite : Object
	{
		public Texture2D texture;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture };
		}
	}

	// Reads a file:// address at once: an error when it is missing, else the bitmap's size.
	public class WWW
	{
		public string error;
		public Texture2D texture;

		public WWW(string url)
		{
			// Only file addresses work and the file is read at once; Unity's WWW also downloads
			// and finishes later.
			string file = url.Substring("file://".Length);
			if(!File.Exists(file)) {
				error = "not found: " + file;
				return;
			}
			byte[] bmp = File.ReadAllBytes(file);
			texture = new Texture2D { width = BitConverter.ToInt32(bmp, 18), height = BitConverter.ToInt32(bmp, 22) };
		}
	}
}
