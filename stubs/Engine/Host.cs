// Stand-in for the Unity player loop and scene manager: frames, life cycle, coroutines, scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
		internal static readonly List<string> scenes = new List<string>();
		internal static readonly List<AsyncOperation> loading = new List<AsyncOperation>();
		internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		private static readonly Stopwatch clock = Stopwatch.StartNew();
		internal static string building;
		private static List<MonoBehaviour> batch;
		private static double lastFrame = -1;

		public static bool QuitRequested { get; internal set; }

		public static void RegisterScene(string name, Action build) { builders[name] = build; }

		public static void Frame()
		{
			Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, lastFrame + 1.0 / 30 - clock.Elapsed.TotalSeconds)));
			var now = clock.Elapsed.TotalSeconds;
			Time.deltaTime = lastFrame < 0 ? 1f / 30 : (float)Math.Min(now - lastFrame, 1.0 / 3);
			Time.time += Time.deltaTime;
			Time.frameCount++;
			lastFrame = now;
			foreach (var op in loading.ToList())
			{
				// A load here finishes after a fixed number of frames, unlike Unity, where load
				// time depends on the scene's content. Progress goes 0.3, 0.6, 0.9 and then 1.2,
				// so the scene is built on the fourth Frame after LoadSceneAsync.
				op.progress += 0.3f;
				if (op.progress > 0.95f)
				{
					loading.Remove(op);
					Build(op);
				}
			}
			var live = objects.Where(go => !go.IsPrefab).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
			foreach (var mb in live.Where(mb => mb.awoken && !mb.started && Runs(mb)))
			{
				mb.started = true;
				Call(mb, "Start");
			}
			live.Where(mb => mb.started && Runs(mb)).ToList().ForEach(mb => Call(mb, "Update"));
			foreach (var c in coroutines.ToList())
			{
				var op = c.wait as AsyncOperation;
				var inner = c.wait as Coroutine;
				if (c.frame < Time.frameCount && !(c.wait is WaitForEndOfFrame) && Time.time >= c.resumeAt && (op == null || op.isDone) && (inner == null || inner.done))
				{
					Step(c);
				}
			}
			foreach (var invoke in invokes.Where(i => i.Item3 <= Time.time).ToList())
			{
				invokes.Remove(invoke);
				if (!invoke.Item1.destroyed)
				{
					Call(invoke.Item1, invoke.Item2);
				}
			}
			coroutines.Where(c => c.wait is WaitForEndOfFrame).ToList().ForEach(Step);
			coroutines.RemoveAll(c => c.done || !Runs(c.owner, true));
			while (destroyQueue.Count > 0)
			{
				var queued = destroyQueue.ToList();
				destroyQueue.Clear();
				queued.ForEach(DestroyNow);
			}
			objects.RemoveAll(go => go.destroyed);
		}

		public static void Reset()
		{
			objects.ForEach(go => go.components.Concat(new Object[] { go }).ToList().ForEach(o => o.destroyed = true));
			foreach (var list in new IList[] { objects, destroyQueue, coroutines, invokes, scenes, loading })
			{
				list.Clear();
			}
			builders.Clear();
			resources.Clear();
			building = null;
			batch = null;
			lastFrame = -1;
			Time.time = Time.deltaTime = Time.frameCount = 0;
			QuitRequested = false;
			Application.platform = RuntimePlatform.Android;
			Screen.SetResolution(1920, 1080, true);
			QualitySettings.SetQualityLevel(2);
			SceneManager.Reset();
			PlayerPrefs.Reset();
			DG.Tweening.DOTween.Reset();
			Zenject.SceneContext.Reset();
			I2.Loc.LocalizationManager.Reset();
		}

		private static void Build(AsyncOperation op)
		{
			if (op.mode == LoadSceneMode.Single)
			{
				scenes.ToList().ForEach(s => SceneManager.UnloadSceneAsync(s));
			}
			scenes.Add(building = op.sceneName);
			try
			{
				Batch(() => { builders[op.sceneName](); return 0; });
			}
			finally
			{
				building = null;
			}
			op.progress = 1;
			op.isDone = true;
			SceneManager.RaiseLoaded(new Scene(op.sceneName), op.mode);
		}

		private static T Batch<T>(Func<T> action)
		{
			if (batch != null)
			{
				return action();
			}
			var woken = batch = new List<MonoBehaviour>();
			try
			{
				return action();
			}
			finally
			{
				batch = null;
				woken.ForEach(Wake);
			}
		}

		internal static void Added(MonoBehaviour mb)
		{
			if (batch != null)
			{
				batch.Add(mb);
			}
			else
			{
				Wake(mb);
			}
		}

		internal static void WakeTree(GameObject go)
		{
			go.GetComponentsInChildren<MonoBehaviour>().Where(mb => !mb.awoken).ToList().ForEach(Added);
		}

		private static void Wake(MonoBehaviour mb)
		{
			if (mb != null && !mb.awoken && Runs(mb, true))
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
		}

		private static bool Runs(MonoBehaviour mb, bool disabledToo = false)
		{
			return !mb.destroyed && (disabledToo || mb.enabled) && mb.gameObject.activeInHierarchy && !mb.gameObject.IsPrefab;
		}

		internal static IEnumerable<T> Live<T>() where T : Behaviour
		{
			return objects.Where(go => !go.destroyed && !go.IsPrefab && go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).Where(c => c.enabled);
		}

		private static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo method = null;
			for (var t = mb.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			}
			try
			{
				var routine = method == null ? null : method.Invoke(mb, null) as IEnumerator;
				if (routine != null)
				{
					mb.StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!Runs(owner, true))
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		private static void Step(Coroutine c)
		{
			c.done |= !Runs(c.owner, true);
			while (!c.done && c.stack.Count > 0)
			{
				var top = c.stack.Peek();
				try
				{
					if (!top.MoveNext())
					{
						c.stack.Pop();
						continue;
					}
				}
				catch (Exception e)
				{
					Debug.LogError(e);
					break;
				}
				if (top.Current is IEnumerator)
				{
					c.stack.Push((IEnumerator)top.Current);
					continue;
				}
				var seconds = top.Current as WaitForSeconds;
				c.wait = top.Current;
				c.frame = Time.frameCount;
				c.resumeAt = seconds == null ? 0 : Time.time + seconds.seconds;
				return;
			}
			c.done = true;
		}

		private static void DestroyNow(Object o)
		{
			var go = o as GameObject;
			var component = o as Component;
			// A Transform is skipped silently here, whereas Unity refuses to destroy one and logs
			// an error.
			if (o == null || o is Transform)
			{
				return;
			}
			if (go != null)
			{
				go.transform.children.ToList().ForEach(t => DestroyNow(t.gameObject));
				go.components.ToList().ForEach(OnDestroy);
				if (go.transform.parent != null)
				{
					go.transform.parent.children.Remove(go.transform);
				}
			}
			else if (component != null)
			{
				OnDestroy(component);
				component.gameObject.components.Remove(component);
			}
			o.destroyed = true;
		}

		private static void OnDestroy(Component c)
		{
			if (c is MonoBehaviour && ((MonoBehaviour)c).awoken)
			{
				Call((MonoBehaviour)c, "OnDestroy");
			}
			c.destroyed = true;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal Scene(string name)
		{
			this.name = name;
		}

		public string name { get; private set; }

		public GameObject[] GetRootGameObjects()
		{
			var scene = name;
			return Host.objects.Where(go => scene != null && !go.destroyed && go.transform.parent == null && go.sceneName == scene).ToArray();
		}
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static int sceneCount { get { return Host.scenes.Count; } }
		public static Scene GetSceneAt(int index) { return new Scene(Host.scenes[index]); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			var op = new AsyncOperation { sceneName = sceneName, mode = mode };
			// Only scenes given to RegisterScene can load here, whereas Unity takes them from the
			// build settings.
			if (!Host.builders.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not registered");
				return null;
			}
			Host.loading.Add(op);
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			// Unlike Unity, nothing stops the last loaded scene from being unloaded here.
			if (!Host.scenes.Remove(sceneName))
			{
				Debug.LogError("Scene to unload is invalid: " + sceneName);
				return null;
			}
			new Scene(sceneName).GetRootGameObjects().ToList().ForEach(go => { go.sceneName = null; Object.Destroy(go); });
			// The returned operation is already done, whereas Unity finishes an unload over later
			// frames.
			return new AsyncOperation { progress = 1, isDone = true };
		}

		internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
		{
			if (sceneLoaded != null)
			{
				sceneLoaded(scene, mode);
			}
		}

		internal static void Reset()
		{
			sceneLoaded = null;
		}
	}
}
