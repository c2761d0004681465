// Stands in for LeanTween's LTDescr: one running tween and its settings.
using System;
using UnityEngine;

public class LTDescr
{
    internal GameObject m_Target;
    internal bool m_HasTarget;
    internal float m_Time;
    internal float m_Delay;
    internal float m_Passed;
    internal bool m_Started;
    internal bool m_PingPong;
    internal bool m_Backwards;
    internal LeanTweenType m_Ease = LeanTweenType.linear;
    internal Action m_Begin;
    internal Action<float> m_Apply;
    internal Action<float> m_OnUpdate;
    internal Action m_OnComplete;

    internal LTDescr(int id, GameObject target, float time)
    {
        this.id = id;
        m_Target = target;
        m_HasTarget = target != null;
        m_Time = time;
    }

    public int id { get; private set; }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        m_OnUpdate = onUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        m_OnComplete = onComplete;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        m_Delay = delay;
        return this;
    }

    public LTDescr setLoopPingPong()
    {
        m_PingPong = true;
        return this;
    }

    public LTDescr setEaseInCubic()
    {
        m_Ease = LeanTweenType.easeInCubic;
        return this;
    }

    public LTDescr setEaseOutCubic()
    {
        m_Ease = LeanTweenType.easeOutCubic;
        return this;
    }

    public LTDescr setEaseOutCirc()
    {
        m_Ease = LeanTweenType.easeOutCirc;
        return this;
    }

    public LTDescr setEaseOutBounce()
    {
        m_Ease = LeanTweenType.easeOutBounce;
        return this;
    }

    /// <summary>
    /// Advances by dt; true once the tween has ended (a ping-pong loop never ends).
    /// </summary>
    internal bool _Update(float dt)
    {
        if (m_Delay > 0f)
        {
            m_Delay -= dt;
            if (m_Delay > 0f)
            {
                return false;
            }
            dt = -m_Delay;
        }
        if (!m_Started)
        {
            m_Started = true;
            if (m_Begin != null)
            {
                m_Begin();
            }
        }
        m_Passed += dt;
        float ratio = m_Time <= 0f ? 1f : Mathf.Clamp01(m_Passed / m_Time);
        m_Apply(_Ease(m_Backwards ? 1f - ratio : ratio));
        if (ratio < 1f)
        {
            return false;
        }
        if (m_PingPong)
        {
            m_Backwards = !m_Backwards;
            m_Passed = 0f;
            return false;
        }
        return true;
    }

    private float _Ease(float t)
    {
        switch (m_Ease)
        {
            case LeanTweenType.easeInCubic:
                return t * t * t;
            case LeanTweenType.easeOutCubic:
                return 1f - (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeOutCirc:
                return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
            case LeanTweenType.easeOutBounce:
                const float k = 7.5625f;
                if (t < 1f / 2.75f)
                {
                    return k * t * t;
                }
                if (t < 2f / 2.75f)
                {
                    t -= 1.5f / 2.75f;
                    return k * t * t + 0.75f;
                }
                if (t < 2.5f / 2.75f)
                {
                    t -= 2.25f / 2.75f;
                    return k * t * t + 0.9375f;
                }
                t -= 2.625f / 2.75f;
                return k * t * t + 0.984375f;
        }
        return t;
    }
}
