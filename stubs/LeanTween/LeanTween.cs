// Stand-in for LeanTween: value tweens on a GameObject, advanced with the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs <see cref="LTDescr"/> tweens linearly on each engine tick; a tween whose GameObject was
/// destroyed is dropped.
/// </summary>
public static class LeanTween
{
    private static readonly List<LTDescr> _tweens = new List<LTDescr>();
    private static int _lastId;

    static LeanTween()
    {
        Engine.Ticked += Update;
        Engine.Resetting += _tweens.Clear;
    }

    /// <summary>Tweens a Vector3 from one value to another over time seconds; see setOnUpdate.</summary>
    public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time)
    {
        var descr = new LTDescr(++_lastId, gameObject, from, to, time);
        _tweens.Add(descr);
        return descr;
    }

    public static bool isTweening(int uniqueId)
    {
        return _tweens.Exists(t => t.id == uniqueId);
    }

    public static void cancel(int uniqueId)
    {
        _tweens.RemoveAll(t => t.id == uniqueId);
    }

    public static void cancel(GameObject gameObject)
    {
        _tweens.RemoveAll(t => t.gameObject == gameObject);
    }

    private static void Update(float deltaTime)
    {
        foreach (var tween in _tweens.ToArray())
        {
            if (!_tweens.Contains(tween))
            {
                continue;
            }
            if (tween.gameObject == null || tween.Advance(deltaTime))
            {
                _tweens.Remove(tween);
            }
        }
    }
}

/// <summary>One LeanTween tween.</summary>
public class LTDescr
{
    private readonly Vector3 _from;
    private readonly Vector3 _to;
    private readonly float _time;
    private float _elapsed;
    private Action<Vector3> _onUpdate;

    internal LTDescr(int id, GameObject gameObject, Vector3 from, Vector3 to, float time)
    {
        this.id = id;
        this.gameObject = gameObject;
        _from = from;
        _to = to;
        _time = time;
    }

    /// <summary>Id for isTweening / cancel.</summary>
    public int id { get; }

    internal GameObject gameObject { get; }

    /// <summary>Called every tick with the current value.</summary>
    public LTDescr setOnUpdate(Action<Vector3> onUpdate)
    {
        _onUpdate = onUpdate;
        return this;
    }

    /// <summary>Moves the tween on; returns true when it has ended.</summary>
    internal bool Advance(float deltaTime)
    {
        _elapsed += deltaTime;
        float t = _time > 0f ? Math.Min(1f, _elapsed / _time) : 1f;
        _onUpdate?.Invoke(new Vector3(_from.x + (_to.x - _from.x) * t, _from.y + (_to.y - _from.y) * t, _from.z + (_to.z - _from.z) * t));
        return t >= 1f;
    }
}
