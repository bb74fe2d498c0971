// Stand-in for Unity's player loop (Unity engine): object registry, lifecycle, frame phases, destroy queue, Invoke timers, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal sealed class SceneData
	{
		public int Handle;
		public string Name;
		public int BuildIndex;
		public bool IsLoaded;
	}

	internal static class EngineLoop
	{
		sealed class InvokeCall
		{
			public MonoBehaviour Target;
			public string Name;
			public MethodInfo Method;
			public double Due;
			public float Repeat;
			public bool Cancelled;
		}

		sealed class SceneRequest
		{
			public SceneData Scene;
			public bool Unload;
			public LoadSceneMode Mode;
			public AsyncOperation Operation;
		}

		internal static readonly List<GameObject> GameObjects = new List<GameObject>();
		internal static readonly List<Component> Components = new List<Component>();
		internal static readonly List<ScriptableObject> Assets = new List<ScriptableObject>();
		static readonly List<Component> s_PendingStart = new List<Component>();
		static readonly List<ScriptableObject> s_PendingAssets = new List<ScriptableObject>();
		static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
		static readonly List<InvokeCall> s_Invokes = new List<InvokeCall>();

		// While a scene builder runs, Awake/OnEnable wait until the whole scene exists (as a scene load does).
		internal static int Loading;
		internal static bool InFixedStep;

		internal static readonly List<SceneData> Scenes = new List<SceneData>();
		internal static readonly SceneData DontDestroyScene = new SceneData { Handle = -1, Name = "DontDestroyOnLoad", BuildIndex = -1, IsLoaded = true };
		static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
		static readonly Dictionary<string, int> s_BuildIndices = new Dictionary<string, int>();
		static readonly List<SceneRequest> s_SceneRequests = new List<SceneRequest>();
		static SceneData s_Active;
		static SceneData s_LoadingScene;
		static int s_NextHandle = 1;

		// ---- registry and lifecycle ----

		internal static void Attach(GameObject go, Component c)
		{
			c.m_GameObject = go;
			c.m_Messages = MessageTable.For(c.GetType());
			go.m_Components.Add(c);
			Components.Add(c);
		}

		internal static void AddAsset(ScriptableObject asset)
		{
			asset.m_Messages = MessageTable.For(asset.GetType());
			SerializationRules.FillDefaults(asset);
			Assets.Add(asset);
			if (Loading > 0)
			{
				s_PendingAssets.Add(asset);
			}
			else
			{
				ActivateAsset(asset);
			}
		}

		static void ActivateAsset(ScriptableObject asset)
		{
			if (asset.m_Destroyed || asset.m_Awoken)
			{
				return;
			}
			asset.m_Awoken = true;
			MessageTable.Call(asset, asset.m_Messages.Awake, null);
			if (!asset.m_Destroyed)
			{
				asset.m_OnEnableCalled = true;
				MessageTable.Call(asset, asset.m_Messages.OnEnable, null);
			}
		}

		static bool IsEnabled(Component c)
		{
			return !(c is Behaviour b) || b.m_Enabled;
		}

		// Awake once, then OnEnable if enabled, for a component whose GameObject is active in the hierarchy.
		internal static void Activate(Component c)
		{
			if (c.m_Destroyed || c is Transform)
			{
				return;
			}
			if (!c.m_Awoken)
			{
				if (Loading > 0)
				{
					return;
				}
				c.m_Awoken = true;
				MessageTable.Call(c, c.m_Messages.Awake, null);
				if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy)
				{
					return;
				}
			}
			if (!c.m_OnEnableCalled && IsEnabled(c))
			{
				c.m_OnEnableCalled = true;
				MessageTable.Call(c, c.m_Messages.OnEnable, null);
			}
			if (!c.m_Started && !c.m_StartQueued)
			{
				c.m_StartQueued = true;
				s_PendingStart.Add(c);
			}
		}

		internal static void Disable(Component c)
		{
			if (c.m_OnEnableCalled)
			{
				c.m_OnEnableCalled = false;
				MessageTable.Call(c, c.m_Messages.OnDisable, null);
			}
		}

		internal static void ActivateTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!go.activeInHierarchy)
				{
					return;
				}
				Activate(c);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				if (child.m_GameObject.m_ActiveSelf && go.activeInHierarchy)
				{
					ActivateTree(child.m_GameObject);
				}
			}
		}

		// OnDisable on the enabled components of a subtree that just left the active hierarchy; its coroutines stop.
		internal static void DeactivateTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				Disable(c);
				if (c is MonoBehaviour mb)
				{
					Coroutine.Stop(mb, null);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				if (child.m_GameObject.m_ActiveSelf)
				{
					DeactivateTree(child.m_GameObject);
				}
			}
		}

		// After a scene builder: assets first, then every active object's Awake/OnEnable in hierarchy order.
		static void FinishLoad()
		{
			foreach (ScriptableObject asset in s_PendingAssets.ToArray())
			{
				ActivateAsset(asset);
			}
			s_PendingAssets.Clear();
			foreach (GameObject go in GameObjects.ToArray())
			{
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null && go.m_ActiveSelf)
				{
					ActivateTree(go);
				}
			}
		}

		internal static void SendDimensionsChange(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_OnEnableCalled)
				{
					MessageTable.Call(c, MessageTable.Find(c.GetType(), "OnRectTransformDimensionsChange", Type.EmptyTypes), null);
				}
			}
		}

		// Screen size changed: every active RectTransform hears about it.
		internal static void BroadcastDimensionsChange()
		{
			foreach (GameObject go in GameObjects.ToArray())
			{
				if (!go.m_Destroyed && go.m_Transform is RectTransform && go.activeInHierarchy)
				{
					SendDimensionsChange(go);
				}
			}
		}

		// ---- destroying ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_Destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
			{
				return;
			}
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy)
				{
					DeactivateTree(go);
				}
				CallOnDestroy(go);
				MarkDestroyed(go);
				if (go.m_Transform.m_Parent != null)
				{
					go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
				}
			}
			else if (obj is Transform t)
			{
				Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
			}
			else if (obj is Component c)
			{
				Disable(c);
				if (c is MonoBehaviour mb)
				{
					Coroutine.Stop(mb, null);
				}
				if (c.m_Awoken)
				{
					MessageTable.Call(c, c.m_Messages.OnDestroy, null);
				}
				c.m_Destroyed = true;
				c.m_GameObject.m_Components.Remove(c);
			}
			else if (obj is ScriptableObject asset)
			{
				if (asset.m_OnEnableCalled)
				{
					asset.m_OnEnableCalled = false;
					MessageTable.Call(asset, asset.m_Messages.OnDisable, null);
				}
				if (asset.m_Awoken)
				{
					MessageTable.Call(asset, asset.m_Messages.OnDestroy, null);
				}
				asset.m_Destroyed = true;
				Assets.Remove(asset);
			}
		}

		static void CallOnDestroy(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_Awoken && !c.m_Destroyed)
				{
					MessageTable.Call(c, c.m_Messages.OnDestroy, null);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				CallOnDestroy(child.m_GameObject);
			}
		}

		static void MarkDestroyed(GameObject go)
		{
			go.m_Destroyed = true;
			GameObjects.Remove(go);
			foreach (Component c in go.m_Components)
			{
				c.m_Destroyed = true;
				if (c is MonoBehaviour mb)
				{
					Coroutine.Stop(mb, null);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children)
			{
				MarkDestroyed(child.m_GameObject);
			}
		}

		static void RunDestroys()
		{
			for (int i = 0; i < s_Destroys.Count; i++)
			{
				KeyValuePair<Object, double> d = s_Destroys[i];
				if (d.Value <= Time.s_Time)
				{
					s_Destroys.RemoveAt(i--);
					DestroyNow(d.Key);
				}
			}
			Components.RemoveAll(c => c.m_Destroyed);
		}

		// ---- Invoke timers ----

		internal static void AddInvoke(MonoBehaviour target, string name, float delay, float repeat)
		{
			MethodInfo m = MessageTable.Find(target.GetType(), name, Type.EmptyTypes);
			if (m == null)
			{
				Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called.");
				return;
			}
			s_Invokes.Add(new InvokeCall { Target = target, Name = name, Method = m, Due = Time.s_Time + delay, Repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour target, string name)
		{
			foreach (InvokeCall call in s_Invokes)
			{
				if (call.Target == (object)target && (name == null || call.Name == name))
				{
					call.Cancelled = true;
				}
			}
		}

		internal static bool IsInvoking(MonoBehaviour target, string name)
		{
			return s_Invokes.Exists(call => !call.Cancelled && call.Target == (object)target && call.Name == name);
		}

		static void RunInvokes()
		{
			int count = s_Invokes.Count;
			for (int i = 0; i < count; i++)
			{
				InvokeCall call = s_Invokes[i];
				if (call.Cancelled || call.Target.m_Destroyed)
				{
					call.Cancelled = true;
					continue;
				}
				if (call.Due <= Time.s_Time)
				{
					if (call.Repeat > 0f)
					{
						call.Due += call.Repeat;
					}
					else
					{
						call.Cancelled = true;
					}
					MessageTable.Call(call.Target, call.Method, null);
				}
			}
			s_Invokes.RemoveAll(call => call.Cancelled);
		}

		// ---- the frame ----

		// Time and input, queued scene loads, Start, FixedUpdate steps, Update, coroutines, Invoke, LateUpdate, OnGUI,
		// end-of-frame coroutines, then the destroys that are due.
		internal static void Frame(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame();
			RunSceneRequests();
			RunStarts();
			while (Time.NextFixedStep())
			{
				InFixedStep = true;
				RunMessage(2);
				Coroutine.Resume(Coroutine.Fixed);
				InFixedStep = false;
			}
			RunMessage(0);
			Coroutine.Resume(Coroutine.AfterUpdate);
			RunInvokes();
			RunMessage(1);
			// OnGUI is called once per frame here. Unity calls OnGUI once per GUI event, so it
			// runs at least a layout pass and a repaint pass each frame.
			RunMessage(3);
			Coroutine.Resume(Coroutine.EndOfFrame);
			RunDestroys();
		}

		static void RunStarts()
		{
			for (int i = 0; i < s_PendingStart.Count; i++)
			{
				Component c = s_PendingStart[i];
				if (!c.m_Destroyed && !c.m_OnEnableCalled)
				{
					continue;
				}
				s_PendingStart.RemoveAt(i--);
				if (c.m_Destroyed)
				{
					continue;
				}
				c.m_Started = true;
				object result = MessageTable.Call(c, c.m_Messages.Start, null);
				if (result is IEnumerator routine && c is MonoBehaviour mb && !mb.m_Destroyed)
				{
					mb.StartCoroutine(routine);
				}
			}
		}

		// 0 = Update, 1 = LateUpdate, 2 = FixedUpdate, 3 = OnGUI: for started components that are enabled and active.
		static void RunMessage(int which)
		{
			int count = Components.Count;
			for (int i = 0; i < count; i++)
			{
				Component c = Components[i];
				MethodInfo m = which == 0 ? c.m_Messages.Update : which == 1 ? c.m_Messages.LateUpdate : which == 2 ? c.m_Messages.FixedUpdate : c.m_Messages.OnGUI;
				if (m != null && c.m_Started && c.m_OnEnableCalled && !c.m_Destroyed)
				{
					MessageTable.Call(c, m, null);
				}
			}
		}

		// ---- scenes ----

		internal static SceneData ActiveScene
		{
			get
			{
				if (s_Active == null)
				{
					s_Active = NewScene("Untitled", -1);
					s_Active.IsLoaded = true;
				}
				return s_Active;
			}
		}

		internal static SceneData SceneForNewObject
		{
			get { return s_LoadingScene ?? ActiveScene; }
		}

		static SceneData NewScene(string name, int buildIndex)
		{
			SceneData scene = new SceneData { Handle = s_NextHandle++, Name = name, BuildIndex = buildIndex };
			Scenes.Add(scene);
			return scene;
		}

		internal static SceneData SceneByHandle(int handle)
		{
			return handle == DontDestroyScene.Handle ? DontDestroyScene : Scenes.Find(s => s.Handle == handle);
		}

		internal static int BuildIndexOf(string name)
		{
			if (!s_BuildIndices.TryGetValue(name, out int index))
			{
				// Indices are handed out in the order names are first registered or looked up, so
				// an unknown name gets a new index instead of failing. Unity takes build indices
				// from the scene list in the build settings.
				index = s_BuildIndices.Count;
				s_BuildIndices[name] = index;
			}
			return index;
		}

		internal static string SceneNameOf(int buildIndex)
		{
			foreach (KeyValuePair<string, int> pair in s_BuildIndices)
			{
				if (pair.Value == buildIndex)
				{
					return pair.Key;
				}
			}
			return null;
		}

		internal static void RegisterScene(string name, Action build)
		{
			s_Builders[name] = build;
			BuildIndexOf(name);
		}

		internal static List<GameObject> RootsOf(SceneData scene)
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in GameObjects)
			{
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null && go.m_Scene == scene)
				{
					roots.Add(go);
				}
			}
			return roots;
		}

		// Single mode unloads every scene but DontDestroyOnLoad first; the builder's objects belong to the new scene.
		internal static void LoadSceneNow(string name, LoadSceneMode mode, SceneData scene)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in GameObjects.ToArray())
				{
					if (!go.m_Destroyed && go.m_Transform.m_Parent == null && go.m_Scene != DontDestroyScene)
					{
						DestroyNow(go);
					}
				}
				Scenes.RemoveAll(s => s != scene);
			}
			scene = scene ?? NewScene(name, BuildIndexOf(name));
			if (mode == LoadSceneMode.Single)
			{
				s_Active = scene;
			}
			// A name with no registered builder still gives an empty, loaded scene here, because
			// build stays null and is skipped. Unity logs an error and loads nothing for a scene
			// that is not in the build settings.
			s_Builders.TryGetValue(name, out Action build);
			SceneData outer = s_LoadingScene;
			s_LoadingScene = scene;
			Loading++;
			try
			{
				build?.Invoke();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				Loading--;
				s_LoadingScene = outer;
			}
			scene.IsLoaded = true;
			if (Loading == 0)
			{
				FinishLoad();
			}
		}

		internal static void UnloadSceneNow(SceneData scene)
		{
			foreach (GameObject go in RootsOf(scene))
			{
				DestroyNow(go);
			}
			// Nothing here stops the last loaded scene from being unloaded, while Unity refuses
			// that. With no scenes left, s_Active becomes null, and the next read of ActiveScene
			// creates a fresh "Untitled" scene.
			scene.IsLoaded = false;
			Scenes.Remove(scene);
			if (s_Active == scene)
			{
				s_Active = Scenes.Count > 0 ? Scenes[0] : null;
			}
		}

		// SceneManager calls take effect at the start of the next frame.
		internal static AsyncOperation RequestLoad(string name, LoadSceneMode mode)
		{
			SceneRequest request = new SceneRequest { Scene = NewScene(name, BuildIndexOf(name)), Mode = mode, Operation = new AsyncOperation() };
			s_SceneRequests.Add(request);
			return request.Operation;
		}

		internal static AsyncOperation RequestUnload(SceneData scene)
		{
			SceneRequest request = new SceneRequest { Scene = scene, Unload = true, Operation = new AsyncOperation() };
			s_SceneRequests.Add(request);
			return request.Operation;
		}

		static void RunSceneRequests()
		{
			while (s_SceneRequests.Count > 0)
			{
				SceneRequest request = s_SceneRequests[0];
				s_SceneRequests.RemoveAt(0);
				if (request.Unload)
				{
					UnloadSceneNow(request.Scene);
				}
				else
				{
					LoadSceneNow(request.Scene.Name, request.Mode, request.Scene);
				}
				request.Operation.m_Done = true;
			}
		}

		// Host.Reset: everything goes (with OnDisable/OnDestroy), time and input start over.
		internal static void Reset()
		{
			foreach (GameObject go in GameObjects.ToArray())
			{
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
				{
					DestroyNow(go);
				}
			}
			foreach (ScriptableObject asset in Assets.ToArray())
			{
				DestroyNow(asset);
			}
			GameObjects.Clear();
			Components.Clear();
			Assets.Clear();
			s_PendingStart.Clear();
			s_PendingAssets.Clear();
			s_Destroys.Clear();
			s_Invokes.Clear();
			s_SceneRequests.Clear();
			Coroutine.s_All.Clear();
			Scenes.Clear();
			s_Active = null;
			s_LoadingScene = null;
			Loading = 0;
			InFixedStep = false;
		}
	}
}
