// Stand-in for the Unity engine: time, input, coroutines, and the player loop that the host
// (the start, the tests) drives frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_FrameDelta;
        internal static bool s_InFixed;
        internal static double s_Time;
        internal static double s_Realtime;
        internal static int s_FrameCount;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_FrameDelta * timeScale; } }
        public static float unscaledDeltaTime { get { return s_FrameDelta; } }
    }

    public enum KeyCode
    {
        /// <summary>
        /// Holds only the keys the game uses, in its own order, so the numeric values differ from
        /// Unity's far larger KeyCode.
        /// </summary>
        None, Space, Escape, UpArrow, DownArrow, LeftArrow, RightArrow, A, C, D, E, K, P, S, W, X, Z
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }

        public static float GetAxisRaw(string axisName)
        {
            if (axisName == "Horizontal")
            {
                return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
            }
            if (axisName == "Vertical")
            {
                return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
            }
            // An axis name that is not set up gives 0 here, whereas Unity throws an
            // ArgumentException.
            return 0f;
        }

        static float Axis(KeyCode arrow, KeyCode letter)
        {
            return s_Held.Contains(arrow) || s_Held.Contains(letter) ? 1f : 0f;
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSecondsRealtime(float time) { m_Seconds = time; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        object m_Waiting;
        int m_YieldFrame;
        double m_ResumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal bool Ready
        {
            get
            {
                switch (m_Waiting)
                {
                    case WaitForSeconds _: return Time.s_Time >= m_ResumeAt;
                    case WaitForSecondsRealtime _: return Time.s_Realtime >= m_ResumeAt;
                    case Coroutine c: return c.m_Done;
                    default: return Time.s_FrameCount > m_YieldFrame;
                }
            }
        }

        // Runs the routine up to its next yield; a yielded IEnumerator runs inside it.
        internal void Advance()
        {
            while (m_Stack.Count > 0 && !m_Done)
            {
                IEnumerator routine = m_Stack.Peek();
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (m_Done)
                {
                    return;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    continue;
                }
                m_Waiting = routine.Current;
                m_YieldFrame = Time.s_FrameCount;
                if (m_Waiting is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                if (m_Waiting is WaitForSeconds wait)
                {
                    m_ResumeAt = Time.s_Time + wait.m_Seconds;
                }
                else if (m_Waiting is WaitForSecondsRealtime realtime)
                {
                    m_ResumeAt = Time.s_Realtime + realtime.m_Seconds;
                }
                return;
            }
            m_Done = true;
        }
    }

    // The host's calls: what the Unity player and editor would do around the scripts.
    public static class Host
    {
        public const float FrameTime = 1f / 60f;
        static double s_FixedTime;

        public static bool quitRequested;

        // A prefab asset: kept out of every scene, never updated or found, yet active.
        public static GameObject CreatePrefab(string name)
        {
            GameObject prefab = new GameObject(name);
            prefab.m_SceneHandle = World.PrefabHandle;
            return prefab;
        }

        public static void RegisterScene(string name, Action build)
        {
            SceneManager.s_Builds[name] = build;
        }

        public static void Press(KeyCode key)
        {
            Input.s_Held.Add(key);
            Input.s_Pressed.Add(key);
        }

        public static void Release(KeyCode key)
        {
            Input.s_Held.Remove(key);
        }

        // Runs that much time in frames of 1/60 s; at least one frame.
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !quitRequested; i++)
            {
                Frame();
            }
        }

        static void Frame()
        {
            Time.s_FrameCount++;
            Time.s_FrameDelta = FrameTime;
            Time.s_Time += Time.deltaTime;
            Time.s_Realtime += FrameTime;
            Input.s_Down = Input.s_Pressed;
            Input.s_Pressed = new HashSet<KeyCode>();

            RunStarts();
            s_FixedTime += Time.deltaTime;
            while (s_FixedTime >= Time.fixedDeltaTime - 1e-6)
            {
                s_FixedTime -= Time.fixedDeltaTime;
                Time.s_InFixed = true;
                Call("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Time.s_InFixed = false;
            }
            RunStarts();
            Call("Update");
            foreach (Coroutine c in World.s_Coroutines.ToList())
            {
                if (!c.m_Done && c.m_Owner.m_Live && c.Ready)
                {
                    c.Advance();
                }
            }
            World.s_Coroutines.RemoveAll(c => c.m_Done);

            World.ProcessDestroys();
            SceneManager.LoadPending();
            World.ProcessDestroys();
            Input.s_Down.Clear();
        }

        static void RunStarts()
        {
            foreach (Behaviour b in World.Live<Behaviour>())
            {
                if (b.isActiveAndEnabled && !b.m_Started)
                {
                    b.m_Started = true;
                    World.Send(b, "Start");
                }
            }
        }

        static void Call(string message)
        {
            foreach (Behaviour b in World.Live<Behaviour>())
            {
                if (b.isActiveAndEnabled && b.m_Started)
                {
                    World.Send(b, message);
                }
            }
        }

        // The pointer enters, leaves or clicks the active object of that name.
        public static bool Point(string action, string objectName)
        {
            GameObject target = World.Active().LastOrDefault(go => go.name == objectName);
            if (target == null)
            {
                return false;
            }
            PointerEventData data = new PointerEventData();
            // The active handlers are gathered before any is called, as the event system does.
            foreach (Behaviour b in target.m_Components.OfType<Behaviour>().Where(b => b.isActiveAndEnabled).ToList())
            {
                try
                {
                    if (action == "hover" && b is IPointerEnterHandler enter)
                    {
                        enter.OnPointerEnter(data);
                    }
                    else if (action == "leave" && b is IPointerExitHandler exit)
                    {
                        exit.OnPointerExit(data);
                    }
                    else if (action == "click" && b is IPointerClickHandler click)
                    {
                        click.OnPointerClick(data);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return true;
        }

        // A clean world: every object destroyed, pending loads and held keys forgotten.
        public static void Reset()
        {
            foreach (GameObject go in World.s_Objects.Where(go => go.transform.parent is null).ToList())
            {
                World.DestroyNow(go);
            }
            World.s_Objects.Clear();
            World.s_PendingDestroy.Clear();
            World.s_Coroutines.Clear();
            SceneManager.Forget();
            Physics2D.s_Contacts.Clear();
            Input.s_Held.Clear();
            Input.s_Pressed.Clear();
            Input.s_Down.Clear();
            PlayerPrefs.s_Store = null;
            Time.timeScale = 1f;
            quitRequested = false;
        }
    }
}
