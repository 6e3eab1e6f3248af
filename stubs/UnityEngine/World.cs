// Stand-in for the Unity engine's player loop: the objects of the loaded scenes, the frame that
// calls Start, Update, Invoke, coroutines and OnGUI, Destroy at the end of the frame, Instantiate
// and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	internal static class World
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static event Action AfterUpdate;
		internal static event Action Physics;
		internal static string pendingScene;
		private static List<Component> _deferred;
		private static readonly List<KeyValuePair<Object, float>> _toDestroy = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<string, MethodInfo[]> _methods = new Dictionary<string, MethodInfo[]>();

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void Added(Component c)
		{
			if (_deferred != null) _deferred.Add(c);
			else Wake(c);
		}

		private static void Wake(Component c)
		{
			if (c.awoken || c.destroyed || c.gameObject.IsPrefab || !c.gameObject.activeInHierarchy) return;
			c.awoken = true;
			Call(c, "Awake");
			Behaviour b = c as Behaviour;
			if (b != null && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy)
				Call(c, "OnEnable");
		}

		// Runs the code that builds objects, then wakes them as a loaded scene wakes: every field is
		// set before the first Awake.
		internal static void Build(Action build)
		{
			if (_deferred != null)
			{
				build();
				return;
			}
			_deferred = new List<Component>();
			try { build(); }
			finally
			{
				List<Component> list = _deferred;
				_deferred = null;
				foreach (Component c in list) Wake(c);
			}
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (go.IsPrefab) return;
			foreach (Component c in go.components.ToList())
			{
				if (nowActive)
				{
					if (!c.awoken) Wake(c);
					else if (c is Behaviour && ((Behaviour)c).enabled) Call(c, "OnEnable");
				}
				else if (c.awoken)
				{
					if (c is Behaviour && ((Behaviour)c).enabled) Call(c, "OnDisable");
					if (c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
				}
			}
		}

		internal static IEnumerable<GameObject> Tree(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToList())
				foreach (GameObject g in Tree(child.gameObject))
					yield return g;
		}

		internal static List<GameObject> Live()
		{
			return objects.Where(g => !g.destroyed && g.activeInHierarchy && !g.IsPrefab).ToList();
		}

		private static MethodInfo Find(Type type, string name, bool hasArg)
		{
			string key = type.FullName + ":" + name;
			MethodInfo[] found;
			if (!_methods.TryGetValue(key, out found))
			{
				found = new MethodInfo[2];
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetParameters().Length < 2 && found[m.GetParameters().Length] == null)
							found[m.GetParameters().Length] = m;
				_methods[key] = found;
			}
			if (hasArg) return found[1] ?? found[0];
			return found[0] ?? (found[1] != null && found[1].GetParameters()[0].HasDefaultValue ? found[1] : null);
		}

		// Calls a message by name, as Unity does: private methods too, the most derived declaration.
		internal static bool Call(Component c, string name, object arg = null, bool hasArg = false)
		{
			if (!(c is MonoBehaviour)) return false;
			MethodInfo m = Find(c.GetType(), name, hasArg);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object result;
			try
			{
				// A message without a value fills an optional parameter with its default.
				result = m.Invoke(c, ps.Length == 0 ? null : new[] { hasArg ? Convert(arg, ps[0].ParameterType) : ps[0].DefaultValue });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			if (result is IEnumerator)
				((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
			return true;
		}

		private static object Convert(object arg, Type type)
		{
			if (arg == null || type.IsInstanceOfType(arg)) return arg;
			return System.Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		internal static void Send(GameObject go, string name, object arg, bool hasArg)
		{
			bool received = false;
			foreach (Component c in go.components.ToList())
				received |= Call(c, name, arg, hasArg);
			if (!received)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void Destroy(Object obj, float t)
		{
			if (!ReferenceEquals(obj, null))
				_toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		private static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = (Component)obj;
				Finish(c);
				c.gameObject.components.Remove(c);
				return;
			}
			List<GameObject> tree = Tree(go).ToList();
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToList())
					Finish(c);
			foreach (GameObject g in tree)
			{
				g.destroyed = true;
				objects.Remove(g);
			}
			if (go.transform.parent != null)
				go.transform.parent.children.Remove(go.transform);
		}

		private static void Finish(Component c)
		{
			if (c.awoken && c is Behaviour && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy)
				Call(c, "OnDisable");
			if (c.awoken) Call(c, "OnDestroy");
			c.destroyed = true;
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Clone(src, map, null);
			copy.name = src.name + "(Clone)";
			foreach (Object o in map.Values)
				if (o is Component) Remap((Component)o, map);
			if (position.HasValue)
			{
				copy.transform.position = position.Value;
				copy.transform.rotation = rotation.Value;
			}
			List<GameObject> tree = Tree(copy).ToList();
			objects.AddRange(tree);
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToList())
					Added(c);
			return map[original];
		}

		private static GameObject Clone(GameObject src, Dictionary<Object, Object> map, Transform parent)
		{
			GameObject g = new GameObject(true) { name = src.name, tag = src.tag, layer = src.layer, active = src.active };
			map[src] = g;
			foreach (Component c in src.components)
			{
				// Every field is copied, including ones Unity does not serialize and so leaves at
				// their defaults in a copy.
				Component copy = (Component)c.ShallowCopy();
				copy.gameObject = g;
				copy.awoken = false;
				if (copy is MonoBehaviour) ((MonoBehaviour)copy).started = false;
				copy.Cloned();
				g.components.Add(copy);
				map[c] = copy;
			}
			g.transform = (Transform)map[src.transform];
			g.transform.parentField = parent;
			if (parent != null) parent.children.Add(g.transform);
			foreach (Transform child in src.transform.children)
				Clone(child.gameObject, map, g.transform);
			return g;
		}

		// Points the copy's references to objects inside the copied tree at their copies.
		private static void Remap(Component c, Dictionary<Object, Object> map)
		{
			// Only single object fields and object arrays are pointed at the copies; a list keeps
			// its references into the original tree, whereas Unity remaps lists as well.
			for (Type t = c.GetType(); t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					Object o = v as Object;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(c, null);
					else if (!ReferenceEquals(o, null) && map.ContainsKey(o)) f.SetValue(c, map[o]);
					else if (v is Object[])
					{
						Array a = (Array)((Array)v).Clone();
						for (int i = 0; i < a.Length; i++)
						{
							Object e = a.GetValue(i) as Object;
							if (!ReferenceEquals(e, null) && map.ContainsKey(e)) a.SetValue(map[e], i);
						}
						f.SetValue(c, a);
					}
				}
		}

		internal static void LoadScene(string name)
		{
			pendingScene = null;
			foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList())
				DestroyNow(go);
			SceneManagement.SceneManager.active = name;
			Build(scenes[name]);
		}

		internal static void Frame(float dt)
		{
			Time.frameCount++;
			Time.deltaTime = dt;
			Time.time += dt;
			Input.BeginFrame();
			List<MonoBehaviour> all = Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour b in all)
				if (Runs(b) && !b.started)
				{
					b.started = true;
					Call(b, "Start");
				}
			foreach (MonoBehaviour b in all)
				if (Runs(b) && b.started) Call(b, "Update");
			foreach (MonoBehaviour b in all)
			{
				foreach (Invocation i in b.invokes.ToList())
				{
					if (b.destroyed || i.due > Time.time || !b.invokes.Contains(i)) continue;
					if (i.repeat > 0f) i.due += i.repeat;
					else b.invokes.Remove(i);
					Call(b, i.method);
				}
				foreach (Coroutine co in b.coroutines.ToList())
					if (!b.destroyed && co.Ready()) co.Step();
				b.coroutines.RemoveAll(co => co.done);
			}
			if (AfterUpdate != null) AfterUpdate();
			// Physics runs here after Update and coroutines, whereas Unity steps physics, with
			// FixedUpdate, before Update; neither FixedUpdate nor LateUpdate is ever sent to
			// scripts here.
			if (Physics != null) Physics();
			GUI.labels.Clear();
			// OnGUI is called once a frame here, whereas Unity calls it at least twice, once for
			// each GUI event such as layout and repaint.
			foreach (MonoBehaviour b in Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
				if (Runs(b)) Call(b, "OnGUI");
			foreach (KeyValuePair<Object, float> d in _toDestroy.ToList())
				if (d.Value <= Time.time)
				{
					_toDestroy.Remove(d);
					DestroyNow(d.Key);
				}
			if (pendingScene != null) LoadScene(pendingScene);
			Input.EndFrame();
		}

		private static bool Runs(MonoBehaviour b)
		{
			return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
		}

		internal static void Clear()
		{
			foreach (GameObject g in objects)
			{
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			objects.Clear();
			_toDestroy.Clear();
			pendingScene = null;
		}
	}
}
