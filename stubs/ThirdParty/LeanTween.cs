// Stand-in for the LeanTween asset: tweens run over the engine's frames, moving the value linearly toward
// its target by Time.deltaTime / time each frame, and call their completion at the end. A hidden runner
// object (kept across scene loads) ticks them; a tween whose target is destroyed is dropped.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LTDescr
{
    static int lastId;

    public int id { get; private set; }

    internal readonly UnityEngine.Object target;
    internal readonly Action<Vector3> apply;
    internal readonly Vector3 from, to;
    internal readonly float time;
    internal float passed;
    internal Action onComplete;

    internal LTDescr(UnityEngine.Object target, Vector3 from, Vector3 to, float time, Action<Vector3> apply)
    {
        id = ++lastId;
        this.target = target; this.from = from; this.to = to; this.time = time; this.apply = apply;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }
}

public static class LeanTween
{
    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        return alpha(rectTrans.gameObject, to, time);
    }

    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        Graphic[] graphics = gameObject.GetComponents<Graphic>();
        float from = graphics.Length > 0 ? graphics[0].color.a : 1f;
        return Add(gameObject, new Vector3(from, 0f, 0f), new Vector3(to, 0f, 0f), time, v =>
        {
            foreach (Graphic g in graphics)
            {
                if (g == null) continue;
                Color c = g.color;
                c.a = v.x;
                g.color = c;
            }
        });
    }

    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        // Unlike LeanTween, which tweens anchoredPosition3D here, this stub tweens
        // anchoredPosition, so the z of the target is dropped and the starting z is taken as 0.
        return Add(rectTrans, rectTrans.anchoredPosition, to, time, v => rectTrans.anchoredPosition = v);
    }

    public static LTDescr size(RectTransform rectTrans, Vector2 to, float time)
    {
        return Add(rectTrans, rectTrans.sizeDelta, to, time, v => rectTrans.sizeDelta = v);
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, new Vector3(t.localScale.x, 0f, 0f), new Vector3(to, 0f, 0f), time, v =>
        {
            Vector3 s = t.localScale;
            s.x = v.x;
            t.localScale = s;
        });
    }

    public static void cancel(int uniqueId)
    {
        if (LeanTweenRunner.runner != null) LeanTweenRunner.runner.tweens.RemoveAll(d => d.id == uniqueId);
    }

    /// <summary>Every tween on the object or on one of its components, as LeanTween keeps each tween by its object.</summary>
    public static void cancel(GameObject gameObject)
    {
        if (LeanTweenRunner.runner != null) LeanTweenRunner.runner.tweens.RemoveAll(d => d.target == gameObject || (d.target is Component c && c.gameObject == gameObject));
    }

    static LTDescr Add(UnityEngine.Object target, Vector3 from, Vector3 to, float time, Action<Vector3> apply)
    {
        if (LeanTweenRunner.runner == null)
        {
            var go = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            LeanTweenRunner.runner = go.AddComponent<LeanTweenRunner>();
        }
        var descr = new LTDescr(target, from, to, time, apply);
        LeanTweenRunner.runner.tweens.Add(descr);
        return descr;
    }
}

class LeanTweenRunner : MonoBehaviour
{
    internal static LeanTweenRunner runner;
    internal readonly List<LTDescr> tweens = new List<LTDescr>();

    private void Update()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!tweens.Contains(d)) continue;
            if (d.target == null)
            {
                tweens.Remove(d);
                continue;
            }
            d.passed += Time.deltaTime;
            float k = d.time <= 0f ? 1f : d.passed / d.time;
            if (k > 0.9999f) k = 1f;
            d.apply(Vector3.Lerp(d.from, d.to, k));
            if (k < 1f) continue;
            tweens.Remove(d);
            if (d.onComplete != null) d.onComplete();
        }
    }
}
