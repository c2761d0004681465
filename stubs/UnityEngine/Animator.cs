// Stands in for UnityEngine.Animator: keeps the current state and its time; every clip is blank, so a state has no length,
// but the events a clip carries are raised at their times as the state plays.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// A state started with Play is entered on the next frame, left and entered again on the frame after, and then
    /// stays with normalizedTime 1; the StateMachineBehaviours of the controller get those calls. The default state
    /// that an enabled Animator starts in runs the same way without calling them.
    /// </summary>
    public class Animator : Behaviour
    {
        /// <summary>
        /// Host hook: gives a controller to an Animator that has none when it first plays a state (e.g. by its
        /// GameObject's name).
        /// </summary>
        public static Func<Animator, RuntimeAnimatorController> ControllerProvider;

        // The playing state lives outside the component's fields, so a clone starts afresh as in Unity.
        private class Run
        {
            public List<StateMachineBehaviour> m_Behaviours;
            public bool m_Initialized;
            public string m_StateName;
            public bool m_Played;
            public int m_Phase;
            public float m_NormalizedTime;
            public float m_Time;
            public int m_NextEvent;
        }

        private static ConditionalWeakTable<Animator, Run> s_Runs = new ConditionalWeakTable<Animator, Run>();

        private RuntimeAnimatorController m_Controller;
        private float m_Speed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                _Run().m_Behaviours = null;
            }
        }

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public bool isInitialized { get { return _Run().m_Initialized; } }

        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (m_Controller == null && ControllerProvider != null)
            {
                runtimeAnimatorController = ControllerProvider(this);
            }
            Run run = _Run();
            run.m_StateName = stateName;
            run.m_Played = true;
            run.m_Phase = 0;
            run.m_NormalizedTime = float.IsInfinity(normalizedTime) ? 0f : normalizedTime;
            run.m_Time = 0f;
            run.m_NextEvent = 0;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return _Info();
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            T[] all = GetBehaviours<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            List<T> found = new List<T>();
            foreach (StateMachineBehaviour b in _Behaviours())
            {
                if (b is T)
                {
                    found.Add((T)b);
                }
            }
            return found.ToArray();
        }

        private void OnEnable()
        {
            Run run = _Run();
            run.m_Initialized = true;
            if (run.m_StateName == null)
            {
                run.m_StateName = string.Empty;
                run.m_Played = false;
                run.m_Phase = 0;
                run.m_NormalizedTime = 0f;
                run.m_Time = 0f;
                run.m_NextEvent = 0;
            }
        }

        private void OnDisable()
        {
            Run run = _Run();
            run.m_StateName = null;
        }

        private void Update()
        {
            Run run = _Run();
            if (run.m_StateName == null || m_Speed == 0f)
            {
                return;
            }
            _RaiseEvents(run);
            if (run.m_Phase == 0)
            {
                _Call(0, run.m_Played);
                run.m_Phase = 1;
                return;
            }
            _Call(1, run.m_Played);
            if (run.m_Phase == 1)
            {
                run.m_NormalizedTime = Math.Max(run.m_NormalizedTime, 1f);
                _Call(2, run.m_Played);
                _Call(0, run.m_Played);
                run.m_Phase = 2;
            }
        }

        // The events of the state's clip whose time has come, sent to the scripts on this object (as SendMessage).
        private void _RaiseEvents(Run run)
        {
            AnimationClip clip = null;
            foreach (AnimationClip c in m_Controller != null ? m_Controller.animationClips : new AnimationClip[0])
            {
                if (run.m_Played ? c.name == run.m_StateName : clip == null)
                {
                    clip = c;
                }
            }
            if (clip == null)
            {
                return;
            }
            for (; run.m_NextEvent < clip.events.Length && clip.events[run.m_NextEvent].time <= run.m_Time; run.m_NextEvent++)
            {
                AnimationEvent e = clip.events[run.m_NextEvent];
                foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
                {
                    BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                    MethodInfo function = script.GetType().GetMethod(e.functionName, flags, null, Type.EmptyTypes, null);
                    function?.Invoke(script, null);
                    function = script.GetType().GetMethod(e.functionName, flags, null, new[] { typeof(string) }, null);
                    function?.Invoke(script, new object[] { e.stringParameter });
                }
            }
            run.m_Time += Time.deltaTime * m_Speed;
        }

        private AnimatorStateInfo _Info()
        {
            Run run = _Run();
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_NormalizedTime = run.m_NormalizedTime;
            info.m_Speed = run.m_StateName != null ? m_Speed : 0f;
            return info;
        }

        // kind: 0 enter, 1 update, 2 exit.
        private void _Call(int kind, bool played)
        {
            if (!played)
            {
                return;
            }
            foreach (StateMachineBehaviour b in _Behaviours().ToArray())
            {
                AnimatorStateInfo info = _Info();
                if (kind == 0)
                {
                    b.OnStateEnter(this, info, 0);
                }
                else if (kind == 1)
                {
                    b.OnStateUpdate(this, info, 0);
                }
                else
                {
                    b.OnStateExit(this, info, 0);
                }
            }
        }

        private List<StateMachineBehaviour> _Behaviours()
        {
            Run run = _Run();
            if (run.m_Behaviours == null)
            {
                run.m_Behaviours = new List<StateMachineBehaviour>();
                if (m_Controller != null)
                {
                    foreach (StateMachineBehaviour b in m_Controller.Behaviours)
                    {
                        run.m_Behaviours.Add((StateMachineBehaviour)ScriptableObject.CreateInstance(b.GetType()));
                    }
                }
            }
            return run.m_Behaviours;
        }

        private Run _Run()
        {
            return s_Runs.GetOrCreateValue(this);
        }
    }
}
