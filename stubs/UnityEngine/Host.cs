// Stand-in for the engine's player loop: the scene's objects, their messages (Awake, OnEnable,
// Start, Update, OnDisable, OnDestroy), coroutines, frames and destruction. A host (the example,
// the tests) loads a scene between BeginLoad and EndLoad and then runs frames with RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly HashSet<Component> awoken = new HashSet<Component>();
		static readonly HashSet<Component> started = new HashSet<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Where Debug and the plug-in stand-ins print.</summary>
		public static TextWriter Output = Console.Out;
		/// <summary>Exceptions that scripts threw during messages, which Unity logs and survives.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		public static bool Loading { get; private set; }
		public static float FrameTime = 1f / 30f;

		public static void BeginLoad() { Loading = true; }

		/// <summary>Wakes every active object of the loaded scene, in the order they were made.</summary>
		public static void EndLoad()
		{
			Loading = false;
			WakeActive(objects.Where(o => !o.asset).SelectMany(o => o.components).ToList());
		}

		/// <summary>Destroys the whole scene and every stand-in's state, ready for another load.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToList()) {
				foreach (Component c in go.components) {
					if (awoken.Contains(c)) { Call(c, "OnDestroy"); }
					c.destroyed = true;
				}
				go.destroyed = true;
			}
			objects.Clear();
			awoken.Clear();
			started.Clear();
			coroutines.Clear();
			toDestroy.Clear();
			Errors.Clear();
			Loading = false;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.DeleteAll();
			RemoteSettings.values.Clear();
			Resources.assets.Clear();
			Random.InitState(Environment.TickCount);
			Microphone.Reset();
			Application.quitRequested = false;
			RenderTexture.active = null;
			VoxelBusters.NativePlugins.NativeUI.Reset();
			PartaGames.Android.PermissionGranterUnity.Reset();
			QRCodeDecodeController.CameraImage = null;
		}

		/// <summary>Runs one frame: time, Starts, Updates, coroutines, the frame's end and destroys.</summary>
		public static void RunFrame()
		{
			// Time moves by the fixed FrameTime each frame, not by the real elapsed time as in
			// Unity.
			Time.Advance(FrameTime);
			foreach (MonoBehaviour b in Live().ToList()) {
				if (!started.Contains(b) && b.isActiveAndEnabled && awoken.Contains(b)) {
					started.Add(b);
					Call(b, "Start");
				}
			}
			foreach (MonoBehaviour b in Live().ToList()) {
				if (started.Contains(b) && b.isActiveAndEnabled && !b.destroyed) { Call(b, "Update"); }
			}
			foreach (Coroutine c in coroutines.ToList()) {
				// Only null, WaitForSeconds and WaitForEndOfFrame are ever resumed here. A
				// coroutine that yields anything else, such as another Coroutine, stays parked
				// until stopped, whereas Unity waits for a yielded coroutine to finish.
				if (c.wait == null && c.startFrame < Time.frameCount || c.wait is WaitForSeconds && Time.time >= c.resumeAt - 0.0001f) {
					Resume(c);
				}
			}
			foreach (Coroutine c in coroutines.ToList()) {
				if (c.wait is WaitForEndOfFrame) { Resume(c); }
			}
			foreach (Object o in toDestroy.ToList()) { DestroyNow(o); }
			toDestroy.Clear();
			Input.Reset();
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			return objects.Where(o => !o.asset && !o.destroyed).SelectMany(o => o.components).OfType<MonoBehaviour>();
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void Added(Component c)
		{
			if (!Loading && !c.gameObject.asset && c.gameObject.activeInHierarchy) { Wake(c); }
		}

		/// <summary>Wakes those of the components that are on active objects and still live.</summary>
		static void WakeActive(List<Component> components)
		{
			foreach (Component c in components) {
				if (c.gameObject.activeInHierarchy && !c.destroyed) { Wake(c); }
			}
		}

		static void Wake(Component c)
		{
			if (!awoken.Contains(c)) {
				awoken.Add(c);
				Call(c, "Awake");
			}
			if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy && !c.destroyed) { Call(c, "OnEnable"); }
		}

		internal static void ActivationChanged(GameObject go, List<Component> before)
		{
			if (go.asset) { return; }
			List<Component> now = Subtree(go, true).Where(c => c.gameObject.activeInHierarchy).ToList();
			foreach (Component c in before.Except(now)) {
				if (c is Behaviour b && b.enabled && awoken.Contains(c)) { Call(c, "OnDisable"); }
				StopCoroutines(r => r.owner == c);
			}
			if (Loading) { return; }
			WakeActive(now.Except(before).ToList());
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (Loading || !awoken.Contains(b) || !b.gameObject.activeInHierarchy) { return; }
			Call(b, b.enabled ? "OnEnable" : "OnDisable");
		}

		/// <summary>Every component of the object and those below it, inactive ones too when asked.</summary>
		internal static List<Component> Subtree(GameObject go, bool includeInactive = true)
		{
			List<Component> list = new List<Component>();
			Collect(go.transform, includeInactive, list);
			return list;
		}

		static void Collect(Transform t, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !t.gameObject.activeSelf) { return; }
			list.AddRange(t.gameObject.components.Where(c => !c.destroyed));
			foreach (Transform child in t.children) { Collect(child, includeInactive, list); }
		}

		internal static IEnumerable<Component> FindAll(Type type)
		{
			return objects.Where(o => !o.asset && !o.destroyed && o.activeInHierarchy)
				.SelectMany(o => o.components).Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToList();
		}

		static bool Matches(GameObject go, string[] names)
		{
			Transform t = go.transform;
			for (int i = names.Length - 1; i >= 0; i--) {
				if (t == null || t.gameObject.name != names[i]) { return false; }
				t = t.parent;
			}
			return true;
		}

		static GameObject Lookup(string[] names, bool activeOnly)
		{
			return objects.FirstOrDefault(o => !o.asset && !o.destroyed && (!activeOnly || o.activeInHierarchy) && Matches(o, names));
		}

		/// <summary>
		/// GameObject.Find: an active object whose path ends with these names. A path that nobody made
		/// is made, empty and active; an object that exists but is inactive is not found.
		/// </summary>
		internal static GameObject FindPath(string path)
		{
			// The leading slash is trimmed, so "/A/B" matches a B under an A at any depth, while
			// in Unity a leading slash asks for A at the root. Unlike Unity, which returns null
			// for a missing object, this makes one.
			string[] names = path.Trim('/').Split('/');
			GameObject found = Lookup(names, true);
			if (found != null || Lookup(names, false) != null) { return found; }
			for (int k = names.Length - 1; k > 0; k--) {
				GameObject start = Lookup(names.Take(k).ToArray(), false);
				if (start != null) { return MakeBelow(start.transform, names.Skip(k)).gameObject; }
			}
			return MakeBelow(null, names).gameObject;
		}

		/// <summary>Transform.Find: a path below t, inactive objects too; missing steps are made.</summary>
		internal static Transform FindBelow(Transform t, string path)
		{
			// Unity's Transform.Find returns null for a missing child; here the missing steps are
			// created, except below an asset, which gives null.
			string[] names = path.Split('/');
			for (int i = 0; i < names.Length; i++) {
				Transform child = t.children.FirstOrDefault(c => c.gameObject.name == names[i] && !c.destroyed);
				if (child == null) {
					if (t.gameObject.asset) { return null; }
					return MakeBelow(t, names.Skip(i));
				}
				t = child;
			}
			return t;
		}

		static Transform MakeBelow(Transform parent, IEnumerable<string> names)
		{
			Transform t = parent;
			foreach (string n in names) {
				GameObject go = new GameObject(n);
				go.auto = true;
				go.transform.SetParent(t, false);
				t = go.transform;
			}
			return t;
		}

		internal static GameObject Clone(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool wasLoading = Loading;
			Loading = true;
			GameObject copy = CloneTree(original, map);
			foreach (Object o in map.Values.ToList()) {
				if (o is Component c && !(c is Transform)) { Remap(c, map); }
			}
			copy.name = original.name + "(Clone)";
			Loading = wasLoading;
			if (!Loading) { WakeActive(Subtree(copy, true)); }
			return copy;
		}

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name);
			copy.activeSelfFlag = original.activeSelfFlag;
			copy.auto = original.auto;
			map[original] = copy;
			map[original.transform] = copy.transform;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			copy.transform.localScale = original.transform.localScale;
			foreach (Component c in original.components) {
				if (c is Transform || c.destroyed) { continue; }
				// MemberwiseClone is shallow, so arrays and lists held in fields are shared by the
				// copy and the original, where Unity's Instantiate gives the copy its own.
				Component cc = (Component)memberwiseClone.Invoke(c, null);
				cc.gameObject = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in original.transform.children) {
				CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(c) is Object value && map.TryGetValue(value, out Object mapped)) {
						f.SetValue(c, mapped);
					}
				}
			}
		}

		internal static void Destroy(Object o)
		{
			if (o is GameObject go && go.asset) { return; }
			if (!ReferenceEquals(o, null) && !o.destroyed && !toDestroy.Contains(o)) { toDestroy.Add(o); }
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) { return; }
			if (!(o is GameObject) && !(o is Component)) {
				o.destroyed = true;
				return;
			}
			List<Component> comps = o is GameObject go ? Subtree(go, true) : new List<Component> { (Component)o };
			foreach (Component c in comps) {
				if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy && awoken.Contains(c)) { Call(c, "OnDisable"); }
				if (awoken.Contains(c)) { Call(c, "OnDestroy"); }
				StopCoroutines(r => r.owner == c);
				c.destroyed = true;
			}
			if (o is GameObject g) {
				foreach (Component c in comps) { c.gameObject.destroyed = true; }
				if (g.transform.parent != null) { g.transform.parent.children.Remove(g.transform); }
				objects.RemoveAll(x => x.destroyed);
			} else {
				((Component)o).gameObject.components.Remove((Component)o);
			}
		}

		/// <summary>Marks a registered prefab's objects as an asset: not in the scene, never woken.</summary>
		internal static void MarkAsset(GameObject go)
		{
			foreach (Component c in Subtree(go, true)) { c.gameObject.asset = true; }
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { routine = routine, owner = owner };
			coroutines.Add(c);
			Resume(c);
			return c;
		}

		static void Resume(Coroutine c)
		{
			if (c.done) { return; }
			bool more;
			try {
				more = c.routine.MoveNext();
			} catch (Exception e) {
				Report(e);
				more = false;
			}
			if (!more) {
				c.done = true;
				coroutines.Remove(c);
				return;
			}
			c.wait = c.routine.Current;
			c.startFrame = Time.frameCount;
			if (c.wait is WaitForSeconds w) { c.resumeAt = Time.time + w.seconds; }
		}

		internal static void StopCoroutines(Predicate<Coroutine> which)
		{
			foreach (Coroutine c in coroutines.Where(x => which(x)).ToList()) {
				c.done = true;
				coroutines.Remove(c);
			}
		}

		static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) { return m; }
			for (Type t = type; t != null && m == null; t = t.BaseType) {
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			}
			methods[(type, name)] = m;
			return m;
		}

		internal static bool Call(Component c, string name, object arg = null)
		{
			MethodInfo m = Method(c.GetType(), name);
			if (m == null) { return false; }
			try {
				ParameterInfo[] ps = m.GetParameters();
				// Unlike Unity's SendMessage, a string argument is converted to the method's
				// parameter type: enums by case-insensitive name, others with the invariant
				// culture.
				if (ps.Length == 1 && arg is string s && ps[0].ParameterType != typeof(string) && ps[0].ParameterType != typeof(object)) {
					arg = ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, s, true) : Convert.ChangeType(s, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
				}
				m.Invoke(c, ps.Length == 0 ? null : new object[] { arg });
			} catch (TargetInvocationException e) {
				Report(e.InnerException);
			}
			return true;
		}

		/// <summary>SendMessage: calls the method on every component of the object that has it.</summary>
		public static bool Send(GameObject go, string name, object arg)
		{
			bool any = false;
			foreach (Component c in go.components.ToList()) {
				if (!c.destroyed && Call(c, name, arg)) { any = true; }
			}
			return any;
		}

		static void Report(Exception e)
		{
			Errors.Add(e);
			Output.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		/// <summary>The object at a path whether active or not, without making one; null when none.</summary>
		public static GameObject Lookup(string path) { return Lookup(path.Trim('/').Split('/'), false); }
	}
}
