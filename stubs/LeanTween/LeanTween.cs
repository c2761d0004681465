// Stands in for LeanTween: tweens run over the engine's frames and call their completion callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    private static List<LTDescr> s_Tweens = new List<LTDescr>();
    private static LeanTweenRunner s_Runner;
    private static int s_NextId;

    public static LTDescr value(float from, float to, float time)
    {
        return _Value(null, from, to, time);
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return _Value(gameObject, from, to, time);
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return _Value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return _Scale(gameObject, to, time);
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        return _Scale(rectTrans.gameObject, to, time);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        LTDescr d = _Add(gameObject, time);
        Transform t = gameObject.transform;
        Vector3 from = Vector3.zero;
        d.m_Begin = () => { from = t.localPosition; };
        d.m_Apply = (float r) => { t.localPosition = Vector3.LerpUnclamped(from, to, r); };
        return d;
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        LTDescr d = _Add(null, delayTime);
        d.m_Apply = (float r) => { };
        return d.setOnComplete(callback);
    }

    public static void cancel(int uniqueId)
    {
        // Ids here are plain running numbers matched whole, unlike LeanTween, whose ids pack a
        // tween slot with a reuse counter.
        s_Tweens.RemoveAll((LTDescr d) => d.id == uniqueId);
    }

    public static void cancel(GameObject gameObject)
    {
        s_Tweens.RemoveAll((LTDescr d) => d.m_HasTarget && d.m_Target == gameObject);
    }

    public static void cancelAll()
    {
        s_Tweens.Clear();
    }

    internal static void _Update(float dt)
    {
        foreach (LTDescr d in s_Tweens.ToArray())
        {
            if (!s_Tweens.Contains(d))
            {
                continue;
            }
            // A tween whose object was destroyed is dropped without its callbacks.
            if (d.m_HasTarget && d.m_Target == null)
            {
                s_Tweens.Remove(d);
                continue;
            }
            if (d._Update(dt))
            {
                s_Tweens.Remove(d);
                if (d.m_OnComplete != null)
                {
                    d.m_OnComplete();
                }
            }
        }
    }

    private static LTDescr _Value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr d = _Add(gameObject, time);
        d.m_Apply = (float r) =>
        {
            if (d.m_OnUpdate != null)
            {
                d.m_OnUpdate(from + (to - from) * r);
            }
        };
        return d;
    }

    private static LTDescr _Scale(GameObject gameObject, Vector3 to, float time)
    {
        LTDescr d = _Add(gameObject, time);
        Transform t = gameObject.transform;
        Vector3 from = Vector3.one;
        d.m_Begin = () => { from = t.localScale; };
        d.m_Apply = (float r) => { t.localScale = Vector3.LerpUnclamped(from, to, r); };
        return d;
    }

    private static LTDescr _Add(GameObject gameObject, float time)
    {
        if (s_Runner == null)
        {
            // A new runner means a new engine run: tweens of the old one are gone.
            s_Tweens.Clear();
            GameObject go = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_Runner = go.AddComponent<LeanTweenRunner>();
        }
        LTDescr d = new LTDescr(++s_NextId, gameObject, time);
        s_Tweens.Add(d);
        return d;
    }
}
