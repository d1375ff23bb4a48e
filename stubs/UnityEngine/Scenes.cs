// Stand-in for the Unity engine: scenes. The host registers each scene's build under its name;
// a load happens at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;

        public string name { get; internal set; }

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return World.s_Objects.Where(go => go.transform.parent is null && go.m_SceneHandle == h && !go.m_Destroyed).ToArray();
        }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> s_Builds = new Dictionary<string, Action>();
        internal static Scene s_Active = new Scene { name = "", handle = 0 };
        static string s_Pending;
        static AsyncOperation s_PendingAsync;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return s_Active; }

        /// <summary>
        /// Only loading by name, in single mode, is offered here; Unity also loads by build index
        /// and can add a scene additively.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (Known(sceneName))
            {
                s_Pending = sceneName;
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Known(sceneName))
            {
                return null;
            }
            s_PendingAsync = new AsyncOperation { m_Scene = sceneName };
            return s_PendingAsync;
        }

        static bool Known(string sceneName)
        {
            if (!s_Builds.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return false;
            }
            return true;
        }

        internal static void LoadPending()
        {
            string name = s_Pending;
            s_Pending = null;
            if (name == null && s_PendingAsync != null && s_PendingAsync.allowSceneActivation)
            {
                name = s_PendingAsync.m_Scene;
                s_PendingAsync.isDone = true;
                s_PendingAsync.progress = 1f;
                s_PendingAsync = null;
            }
            if (name == null)
            {
                return;
            }

            foreach (GameObject go in World.s_Objects.Where(go => go.transform.parent is null && go.m_SceneHandle >= 0).ToList())
            {
                World.DestroyNow(go);
            }
            s_Active = new Scene { name = name, handle = s_Active.handle + 1 };
            World.s_Building = true;
            try
            {
                s_Builds[name]();
            }
            finally
            {
                World.s_Building = false;
            }
            foreach (GameObject root in s_Active.GetRootGameObjects())
            {
                World.Activate(root);
            }
            sceneLoaded?.Invoke(s_Active, LoadSceneMode.Single);
        }

        internal static void Forget()
        {
            s_Pending = null;
            s_PendingAsync = null;
            sceneLoaded = null;
            s_Active = new Scene { name = "", handle = s_Active.handle + 1 };
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string m_Scene;

        // Loading itself is instant: the operation waits at 0.9 for its activation.
        public float progress { get; internal set; } = 0.9f;
        public bool isDone { get; internal set; }
        public bool allowSceneActivation = true;
    }
}
