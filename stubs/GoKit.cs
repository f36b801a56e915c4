// Stand-in for GoKit, the tween library (no registry serves it): Go.to runs a tween on the host's
// loop. Only what src/ calls: float properties tweened linearly by name, a position shake that fades
// out and returns to where it began, a completion handler, and killing by target. A config with
// nothing in it is a plain timer.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum GoShakeType
{
    Position
}

public class GoTweenConfig
{
    internal readonly List<Tuple<string, float, bool>> floatProps = new List<Tuple<string, float, bool>>();
    internal Vector3? shakeMagnitude;
    internal int shakeFrameMod = 1;
    internal bool shakeLocal;

    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
    {
        floatProps.Add(Tuple.Create(propertyName, endValue, isRelative));
        return this;
    }

    public GoTweenConfig shake(Vector3 shakeMagnitude, GoShakeType shakeType = GoShakeType.Position, int frameMod = 1, bool useLocalProperties = false)
    {
        this.shakeMagnitude = shakeMagnitude;
        shakeFrameMod = Math.Max(1, frameMod);
        shakeLocal = useLocalProperties;
        return this;
    }
}

public class AbstractGoTween
{
    public object target;
}

public class GoTween : AbstractGoTween
{
    readonly float duration;
    readonly GoTweenConfig config;
    readonly List<Tuple<PropertyInfo, float, float>> props = new List<Tuple<PropertyInfo, float, float>>();
    readonly Vector3 shakeOrigin;
    float elapsed;
    internal bool killed;
    Action<AbstractGoTween> onComplete;

    internal GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        this.config = config;
        foreach (var p in config.floatProps)
        {
            PropertyInfo info = target.GetType().GetProperty(p.Item1);
            float start = (float)info.GetValue(target);
            props.Add(Tuple.Create(info, start, p.Item3 ? start + p.Item2 : p.Item2));
        }
        if (config.shakeMagnitude.HasValue)
            shakeOrigin = shakePosition;
    }

    Vector3 shakePosition
    {
        get { Transform t = (Transform)target; return config.shakeLocal ? t.localPosition : t.position; }
        set { Transform t = (Transform)target; if (config.shakeLocal) t.localPosition = value; else t.position = value; }
    }

    public GoTween setOnCompleteHandler(Action<AbstractGoTween> handler)
    {
        onComplete = handler;
        return this;
    }

    internal bool tick()
    {
        if (killed)
            return false;
        elapsed += Time.deltaTime;
        float t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
        foreach (var p in props)
            p.Item1.SetValue(target, p.Item2 + (p.Item3 - p.Item2) * t);
        if (config.shakeMagnitude.HasValue && Time.frameCount % config.shakeFrameMod == 0)
        {
            Vector3 m = config.shakeMagnitude.Value * (1 - t);
            shakePosition = shakeOrigin + new Vector3(UnityEngine.Random.Range(-m.x, m.x), UnityEngine.Random.Range(-m.y, m.y), UnityEngine.Random.Range(-m.z, m.z));
        }
        if (t < 1)
            return true;
        if (config.shakeMagnitude.HasValue)
            shakePosition = shakeOrigin;
        Go.tweens.Remove(this);
        if (onComplete != null)
            onComplete(this);
        return false;
    }
}

public static class Go
{
    internal static readonly List<GoTween> tweens = new List<GoTween>();

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        GoTween tween = new GoTween(target, duration, config);
        tweens.Add(tween);
        Host.ticks.Add(tween.tick);
        return tween;
    }

    public static void killAllTweensWithTarget(object target)
    {
        foreach (GoTween t in tweens.FindAll(t => t.target == target))
        {
            t.killed = true;
            tweens.Remove(t);
        }
    }
}
