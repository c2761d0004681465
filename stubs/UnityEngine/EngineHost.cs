// Stand-in only (not Unity's API): the host's handle on the engine stand-in: scenes, frame loop, input, folders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Component> s_Live = new List<Component>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, float>> s_PendingDestroys = new List<KeyValuePair<Object, float>>();
        internal static readonly Dictionary<int, KeyValuePair<string, Action>> s_Scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        internal static readonly List<AsyncOperation> s_SceneOps = new List<AsyncOperation>();

        private static string s_PersistentDataPath;
        private static string s_ResourcesPath;

        // Called for each component when it is added (a prefab asset's once: its clones copy it), before blank filling
        // and Awake, so the host can set the values that Unity's scenes and prefabs held; blanks fill the rest.
        public static Action<Component> BeforeAwake;

        public static string PersistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    PersistentDataPath = Path.Combine(Path.GetTempPath(), "battleship-data");
                }
                return s_PersistentDataPath;
            }
            set
            {
                s_PersistentDataPath = value;
                Directory.CreateDirectory(value);
                PlayerPrefs.s_Prefs = null;
            }
        }

        public static string ResourcesPath
        {
            get { return s_ResourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { s_ResourcesPath = value; Resources.s_Cache.Clear(); }
        }

        public static bool InternetReachable { get; set; } = true;

        // Set by Application.Quit; the host ends its loop when it sees it.
        public static bool QuitRequested { get; set; }

        // ---- scenes ----

        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            s_Scenes[buildIndex] = new KeyValuePair<string, Action>(name, build);
        }

        public static void LoadScene(int buildIndex)
        {
            if (!s_Scenes.ContainsKey(buildIndex))
            {
                throw new ArgumentException("Scene with build index " + buildIndex + " is not registered.");
            }
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_IsAsset && !go.m_DontDestroy)
                {
                    Lifecycle.DestroyNow(go);
                }
            }
            s_Scenes[buildIndex].Value();
        }

        // ---- input ----

        public static void SetMousePosition(Vector3 position) { Input.s_MousePosition = position; }
        public static void SetMouseButton(int button, bool down) { Input.s_Buttons[button] = down; }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                Input.s_Keys.Add(key);
            }
            else
            {
                Input.s_Keys.Remove(key);
            }
        }

        // Types text on the open on-screen keyboard and closes it (Done), or cancels it when text is null.
        public static void TypeOnKeyboard(string text)
        {
            TouchScreenKeyboard k = TouchScreenKeyboard.s_Open;
            if (k == null)
            {
                return;
            }
            if (text == null)
            {
                k.status = TouchScreenKeyboard.Status.Canceled;
            }
            else
            {
                k.text = text;
                k.status = TouchScreenKeyboard.Status.Done;
            }
            TouchScreenKeyboard.s_Open = null;
        }

        // ---- objects ----

        public static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && !go._IsAsset)
                {
                    yield return go;
                }
            }
        }

        public static void Reset()
        {
            // A few rounds: an object made while the others go (a singleton looked up in OnDisable) goes as well.
            for (int round = 0; round < 4; round++)
            {
                foreach (GameObject go in s_Objects.ToArray())
                {
                    if (!go.m_Destroyed && go.transform.m_Parent == null)
                    {
                        Lifecycle.DestroyNow(go);
                    }
                }
            }
            s_Objects.Clear();
            s_Live.Clear();
            s_Coroutines.Clear();
            s_PendingDestroys.Clear();
            s_Scenes.Clear();
            s_SceneOps.Clear();
            Time.s_Time = 0;
            Time.s_Unscaled = 0;
            Time.s_FixedTime = 0;
            Time.s_Frame = 0;
            Time.s_TimeScale = 1f;
            Input._Reset();
            TouchScreenKeyboard.s_Open = null;
            Debug.unityLogger.logEnabled = true;
            Screen.SetResolution(1080, 1920, true);
            Resources.s_Cache.Clear();
            ScriptableObject.s_All.Clear();
            PlayerPrefs.s_Prefs = null;
            BeforeAwake = null;
            InternetReachable = true;
            QuitRequested = false;
        }

        // ---- frame loop ----

        public static void RunSeconds(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.k_Frame);
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Time.s_Frame++;
            Time.s_Time += Time.deltaTime;
            // Unscaled time grows by the fixed k_Frame step each frame, whereas Unity measures the
            // real time that has passed.
            Time.s_Unscaled += Time.k_Frame;
            Input._BeginFrame();

            while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-6)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                _Each("FixedUpdate", false);
            }
            _Each("Start", true);
            _Each("Update", false);
            _RunCoroutines(false);
            _Each("LateUpdate", false);
            _RunSceneOps();
            _RunCoroutines(true);
            // Pending destroys run after the end-of-frame coroutines, so those coroutines still
            // see objects destroyed this frame, while Unity destroys them before rendering and so
            // before WaitForEndOfFrame resumes.
            _RunDestroys();
        }

        private static bool _Runs(Component c)
        {
            return !c.m_Destroyed && c.m_Awoken && c._IsEnabled() && c.m_GameObject.activeInHierarchy;
        }

        private static void _Each(string message, bool start)
        {
            foreach (Component c in s_Live.ToArray())
            {
                if (!_Runs(c))
                {
                    continue;
                }
                if (!c.m_Started)
                {
                    c.m_Started = true;
                    Lifecycle.Send(c, "Start");
                    if (start || !_Runs(c))
                    {
                        continue;
                    }
                }
                if (!start)
                {
                    Lifecycle.Send(c, message);
                }
            }
            s_Live.RemoveAll(c => c.m_Destroyed);
        }

        private static void _RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (!co.m_Done && (co.m_Owner == null || !co.m_Owner.m_GameObject.activeInHierarchy))
                {
                    co.m_Done = true;
                }
                if (!co.m_Done && co._Ready(endOfFrame))
                {
                    co._Step();
                }
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        private static void _RunSceneOps()
        {
            foreach (AsyncOperation op in s_SceneOps.ToArray())
            {
                if (!op.allowSceneActivation)
                {
                    op.progress = 0.9f;
                    continue;
                }
                s_SceneOps.Remove(op);
                LoadScene(op.m_SceneIndex);
                op._Complete();
            }
        }

        private static void _RunDestroys()
        {
            foreach (KeyValuePair<Object, float> pair in s_PendingDestroys.ToArray())
            {
                if (pair.Value <= Time.s_Time + 1e-4 || pair.Key.m_DestroyPending)
                {
                    s_PendingDestroys.Remove(pair);
                    Lifecycle.DestroyNow(pair.Key);
                }
            }
        }
    }
}
