// Stand-in of the Unity engine (UnityEngine): the player loop. Life cycle as Unity runs it (Awake, OnEnable,
// Start before the first Update, Update, coroutines, LateUpdate, OnGUI, end of frame, Destroy at the end of the
// frame), found by name through reflection; Invoke; Instantiate; scenes that the host registers; a virtual clock.
// The host (examples/Player) drives it through Runtime's public members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Runtime
	{
		internal static List<GameObject> objects = new List<GameObject>();
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
		internal static int building;
		static List<MonoBehaviour> builtBehaviours;

		// the fixed step of the virtual clock
		public static float deltaTime = 1f / 30f;
		public static string loadedLevelName = string.Empty;

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

		// a blank placeholder prefab: not in the scene, holding the game's own components
		public static GameObject Prefab(string name, params Type[] components)
		{
			building++;
			GameObject go = new GameObject(name);
			go.m_Prefab = true;
			go.m_Placeholder = true;
			objects.Remove(go);
			foreach (Type t in components) go.AddComponent(t);
			building--;
			return go;
		}
		// a blank placeholder for art in a scene
		public static GameObject Placeholder(string name, Transform parent, params Type[] components)
		{
			GameObject go = MakePlaceholderChild(parent, name).gameObject;
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}
		// a plain object of a prefab's art: it holds only the children and components it is given
		public static GameObject PrefabNode(string name, Transform parent)
		{
			GameObject go = MakePlaceholderChild(parent, name).gameObject;
			go.m_Placeholder = false;
			return go;
		}
		static int placed;
		internal static Transform MakePlaceholderChild(Transform parent, string name)
		{
			GameObject go = new GameObject(name);
			go.m_Placeholder = true;
			if (parent != null && parent.m_GameObject.m_Prefab) { go.m_Prefab = true; objects.Remove(go); }
			if (parent == null) return go.transform;
			go.transform.m_Parent = parent;
			parent.m_Children.Add(go.transform);
			go.transform.position = parent.root.position + new Vector3(64f * ++placed, 0f, 0f);	// art lays each apart in its tree: a tap meets one
			return go.transform;
		}

		// ---- scenes
		public static void LoadLevel(string name, bool additive)
		{
			if (!scenes.ContainsKey(name)) { Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings."); return; }
			if (!additive)
				foreach (GameObject go in objects.ToArray())
					if (go != null && go.transform.m_Parent == null && !go.m_DontDestroy) DestroyNow(go);
			loadedLevelName = name;
			Build(scenes[name]);
		}
		internal static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			op.sceneName = name;
			pendingLoads.Add(op);
			return op;
		}
		// builds objects as a scene does: Awake and OnEnable once all are there with their Inspector values
		public static void Build(Action build)
		{
			List<MonoBehaviour> outer = builtBehaviours;
			builtBehaviours = new List<MonoBehaviour>();
			building++;
			try { build(); }
			finally { building--; }
			List<MonoBehaviour> built = builtBehaviours;
			builtBehaviours = outer;
			foreach (MonoBehaviour b in built) Wake(b);
		}

		// ---- life cycle
		internal static void Added(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || c.gameObject.m_Prefab) return;
			behaviours.Add(b);
			if (building > 0 && builtBehaviours != null) builtBehaviours.Add(b);
			else Wake(b);
		}
		static void Wake(MonoBehaviour b)
		{
			if (b.m_Destroyed || !b.gameObject.activeInHierarchy) return;
			if (!b.m_Awoken) { b.m_Awoken = true; Call(b, "Awake"); }
			if (b.m_Enabled && !b.m_Destroyed) Call(b, "OnEnable");
		}
		internal static void ActiveChanged(GameObject go, bool now)
		{
			foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(false))
			{
				if (!behaviours.Contains(b)) continue;
				if (now) Wake(b);
				else
				{
					if (b.m_Enabled && b.m_Awoken) Call(b, "OnDisable");
					coroutines.RemoveAll(c => c.owner == b);
				}
			}
		}
		internal static void EnabledChanged(MonoBehaviour b, bool now)
		{
			if (now) Wake(b);
			else if (b.m_Awoken) Call(b, "OnDisable");
		}

		static Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		// the most derived method of that name, private ones too
		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			string key = type.FullName + ":" + name + ":" + args;
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == args) { found = m; break; }
				if (found != null) break;
			}
			methodCache[key] = found;
			return found;
		}
		internal static bool Call(MonoBehaviour b, string name, params object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), name, args.Length);
			if (m == null) return false;
			try
			{
				object r = m.Invoke(b, args.Length == 0 ? null : args);
				if (r is IEnumerator) StartCoroutine(b, (IEnumerator)r, name);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}
		internal static bool CallByName(Component c, string name, object value)
		{
			MethodInfo m = FindMethod(c.GetType(), name, 1);
			if (m != null) { Invoke(c, m, new object[] { value }); return true; }
			m = FindMethod(c.GetType(), name, 0);
			if (m != null) { Invoke(c, m, null); return true; }
			return false;
		}
		static void Invoke(Component c, MethodInfo m, object[] args)
		{
			try
			{
				object r = m.Invoke(c, args);
				if (r is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)r, m.Name);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
		static bool Live(MonoBehaviour b) { return !b.m_Destroyed && b.m_Enabled && b.gameObject.activeInHierarchy; }

		// ---- coroutines
		internal class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public string name;
			public Coroutine handle;
			public object wait;
			public float until;
			public int frame;
		}
		static List<Routine> coroutines = new List<Routine>();

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body, string name)
		{
			Routine r = new Routine { owner = owner, body = body, name = name, handle = new Coroutine() };
			coroutines.Add(r);
			Step(r);
			return r.handle;
		}
		static void Step(Routine r)
		{
			bool more;
			try { more = r.body.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { r.handle.done = true; coroutines.Remove(r); return; }
			object w = r.body.Current;
			r.frame = Time.frameCount;
			if (w is IEnumerator) w = StartCoroutine(r.owner, (IEnumerator)w, null);
			if (w is WaitForSeconds) r.until = Time.time + ((WaitForSeconds)w).seconds;
			r.wait = w;
		}
		static bool Ready(Routine r, bool endOfFrame)
		{
			object w = r.wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is WaitForSeconds) return Time.time >= r.until - 1e-4f;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WWW) return ((WWW)w).isDone;
			return Time.frameCount > r.frame;
		}
		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Routine r in coroutines.ToArray())
			{
				if (!coroutines.Contains(r)) continue;
				if (r.owner.m_Destroyed || !r.owner.gameObject.activeInHierarchy) { coroutines.Remove(r); continue; }
				if (Ready(r, endOfFrame)) Step(r);
			}
		}
		internal static void StopCoroutines(MonoBehaviour owner, string name, IEnumerator body)
		{
			coroutines.RemoveAll(r => r.owner == owner && (name == null || r.name == name) && (body == null || r.body == body));
		}

		// ---- Invoke
		internal class Invocation { public MonoBehaviour owner; public string method; public float time, repeat; }
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, repeat = repeat });
		}

		// ---- destroy
		internal static void QueueDestroy(Object obj, float t)
		{
			GameObject go = obj as GameObject;
			if (go != null) go.m_DestroyQueued = true;
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			GameObject go = obj as GameObject;
			if (go == null && obj is Transform) go = ((Transform)obj).gameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
				bool active = go.activeInHierarchy;
				foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c, active);
				if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
				go.transform.m_Parent = null;
				go.m_Destroyed = true;
				objects.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp != null) { DestroyComponent(comp, comp.gameObject.activeInHierarchy); comp.gameObject.m_Components.Remove(comp); return; }
			obj.m_Destroyed = true;
		}
		static void DestroyComponent(Component c, bool active)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && behaviours.Contains(b))
			{
				if (active && b.m_Enabled && b.m_Awoken) Call(b, "OnDisable");
				if (b.m_Awoken) Call(b, "OnDestroy");
				behaviours.Remove(b);
				coroutines.RemoveAll(r => r.owner == b);
				invokes.RemoveAll(i => i.owner == b);
			}
			c.m_Destroyed = true;
		}

		// ---- the frame
		public static void Frame()
		{
			Time.frameCount++;
			Time.time += deltaTime;
			Input.BeginFrame();
			foreach (AsyncOperation op in pendingLoads.ToArray())
			{
				pendingLoads.Remove(op);
				LoadLevel(op.sceneName, true);
				op.isDone = true;
			}
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.m_Started && b.m_Awoken && Live(b)) { b.m_Started = true; Call(b, "Start"); }
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.m_Started && Live(b)) Call(b, "Update");
			foreach (Invocation i in invokes.ToArray())
			{
				if (Time.time < i.time - 1e-4f || !invokes.Contains(i)) continue;
				if (i.repeat >= 0) i.time += Math.Max(i.repeat, deltaTime); else invokes.Remove(i);
				if (Live(i.owner)) Call(i.owner, i.method);
			}
			RunCoroutines(false);
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.m_Started && Live(b)) Call(b, "LateUpdate");
			GUI.BeginFrame();
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.m_Started && Live(b)) Call(b, "OnGUI");
			GUI.EndFrame();
			RunCoroutines(true);
			AudioSource.EndFrame();
			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
				if (Time.time >= d.Value - 1e-4f) { destroyQueue.Remove(d); DestroyNow(d.Key); }
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in behaviours.ToArray()) if (Live(b)) Call(b, "OnApplicationPause", paused);
		}
		public static void Quit()
		{
			foreach (MonoBehaviour b in behaviours.ToArray()) if (!b.m_Destroyed) Call(b, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		// ---- Instantiate: clones a tree with its components and their serialized field values
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (src == null) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.inst);
			List<MonoBehaviour> made = new List<MonoBehaviour>();
			building++;
			GameObject copy = CloneTree(src, null, map, made);
			building--;
			copy.name = src.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
			foreach (MonoBehaviour b in made) { behaviours.Add(b); Wake(b); }
			return map[original];
		}
		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<MonoBehaviour> made)
		{
			GameObject go = new GameObject(src.name);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.m_Placeholder = src.m_Placeholder;
			go.tag = src.tag; go.layer = src.layer;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform;
			t.localPosition = src.transform.localPosition; t.localRotation = src.transform.localRotation; t.localScale = src.transform.localScale;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			foreach (Component c in src.m_Components)
			{
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				Defaults(n);
				go.Attach(n);
				map[c] = n;
				if (n is MonoBehaviour) { ((MonoBehaviour)n).m_Enabled = ((MonoBehaviour)c).m_Enabled; made.Add((MonoBehaviour)n); }
				else if (n is Behaviour) ((Behaviour)n).m_Enabled = ((Behaviour)c).m_Enabled;
			}
			foreach (Transform child in src.transform.m_Children) CloneTree(child.gameObject, t, map, made);
			return go;
		}
		static IEnumerable<FieldInfo> Serialized(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)) yield return f;
		}
		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Serialized(from.GetType())) f.SetValue(to, Remap(f.GetValue(from), map));
		}
		// as Unity's serializer leaves a new component: no null string, array, list or serializable class in its fields
		internal static void Defaults(Component c)
		{
			foreach (FieldInfo f in Serialized(c.GetType()))
			{
				if (f.GetValue(c) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(c, string.Empty);
				else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
				else if (t.IsClass && !t.IsGenericType && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Activator.CreateInstance(t));
			}
		}
		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			Object o = v as Object;
			if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			if (v is Array)
			{
				Array a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
				return a;
			}
			if (v is IList && v.GetType().IsGenericType)
			{
				IList l = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) l.Add(Remap(e, map));
				return l;
			}
			return v;
		}
		class ReferenceComparer : IEqualityComparer<Object>
		{
			public static ReferenceComparer inst = new ReferenceComparer();
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}
	}

	public partial class YieldInstruction { }
	public sealed partial class Coroutine : YieldInstruction { internal bool done; }
	public sealed partial class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed partial class WaitForEndOfFrame : YieldInstruction { }
	public partial class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		public bool isDone { get; internal set; }
		public float progress { get { return isDone ? 1f : 0f; } }
	}
}
