// Stand-in for iTween, the free tweening script (iTween, iTweenPath, iTweenEvent): each call adds an iTween
// component to the target that moves, scales or rotates it linearly over the time given ("time", or the length
// of a "path" at "speed"), after an optional "delay", on the engine's frames; "looptype" loop / pingPong repeats
// it, and at the end the component removes itself and sends the "oncomplete" message (to "oncompletetarget", with
// "oncompleteparams", if given). FadeFrom only waits out its time. Stop removes the target's tweens.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum LoopType { none, loop, pingPong }

    public enum EaseType { linear }

    private enum Kind { Move, Scale, Rotate, Wait }

    private Kind _kind;
    private Hashtable _args;
    private float _time;
    private float _delay;
    private float _elapsed;
    private LoopType _loopType;
    private bool _started;
    private bool _reverse;
    private Vector3[] _points;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    /// <summary>iTween warms itself up here; this one has nothing to prepare.</summary>
    public static void Init(GameObject target)
    {
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Move, args);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        Launch(target, Kind.Scale, Hash("scale", scale, "time", time));
    }

    public static void ScaleFrom(GameObject target, Vector3 scale, float time)
    {
        Vector3 end = target.transform.localScale;
        target.transform.localScale = scale;
        Launch(target, Kind.Scale, Hash("scale", end, "time", time));
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Rotate, args);
    }

    public static void RotateAdd(GameObject target, Hashtable args)
    {
        args["add"] = true;
        Launch(target, Kind.Rotate, args);
    }

    public static void FadeFrom(GameObject target, float alpha, float time)
    {
        Launch(target, Kind.Wait, Hash("time", time));
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            Destroy(tween);
        }
    }

    private static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween._kind = kind;
        tween._args = args;
        tween._time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween._delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        tween._loopType = args.Contains("looptype") ? (LoopType)args["looptype"] : LoopType.none;
    }

    private void Update()
    {
        _elapsed += Time.deltaTime;
        if (!_started)
        {
            if (_elapsed < _delay)
            {
                return;
            }
            _elapsed -= _delay;
            _started = true;
            Begin();
        }

        float t = _time > 0f ? Mathf.Clamp01(_elapsed / _time) : 1f;
        Apply(_reverse ? 1f - t : t);
        if (t < 1f)
        {
            return;
        }

        if (_loopType == LoopType.none)
        {
            Complete();
            return;
        }

        _elapsed = _time > 0f ? _elapsed - _time : 0f;
        if (_loopType == LoopType.pingPong)
        {
            _reverse = !_reverse;
        }
    }

    /// <summary>Takes the start values when the tween starts (after its delay); _points runs from start to end.</summary>
    private void Begin()
    {
        var points = new List<Vector3>();
        switch (_kind)
        {
            case Kind.Move:
                points.Add(transform.position);
                if (_args.Contains("path"))
                {
                    foreach (object point in (IEnumerable)_args["path"])
                    {
                        points.Add(point is Transform ? ((Transform)point).position : (Vector3)point);
                    }
                }
                else
                {
                    points.Add((Vector3)_args["position"]);
                }
                break;
            case Kind.Scale:
                points.Add(transform.localScale);
                points.Add((Vector3)_args["scale"]);
                break;
            case Kind.Rotate:
                Vector3 from = transform.eulerAngles;
                Vector3 to = _args.Contains("add") ? from + Amount(Vector3.zero) : Amount(_args.Contains("rotation") ? (Vector3)_args["rotation"] : from);
                if (!_args.Contains("add"))
                {
                    // RotateTo turns the short way round.
                    to = from + new Vector3(Mathf.DeltaAngle(from.x, to.x), Mathf.DeltaAngle(from.y, to.y), Mathf.DeltaAngle(from.z, to.z));
                }
                points.Add(from);
                points.Add(to);
                break;
        }
        _points = points.ToArray();

        if (_args.Contains("speed"))
        {
            _time = Length() / Convert.ToSingle(_args["speed"]);
        }
    }

    /// <summary>The "amount" vector, or the given one with the "x", "y", "z" args put in.</summary>
    private Vector3 Amount(Vector3 value)
    {
        if (_args.Contains("amount")) value = (Vector3)_args["amount"];
        if (_args.Contains("x")) value.x = Convert.ToSingle(_args["x"]);
        if (_args.Contains("y")) value.y = Convert.ToSingle(_args["y"]);
        if (_args.Contains("z")) value.z = Convert.ToSingle(_args["z"]);
        return value;
    }

    private float Length()
    {
        float length = 0f;
        for (int i = 1; i < _points.Length; i++)
        {
            length += Vector3.Distance(_points[i - 1], _points[i]);
        }
        return length;
    }

    private void Apply(float t)
    {
        if (_kind == Kind.Wait)
        {
            return;
        }

        // The point at fraction t of the way along the points.
        Vector3 value = _points[_points.Length - 1];
        float total = Length();
        float distance = t * total;
        for (int i = 1; i < _points.Length && total > 0f; i++)
        {
            float segment = Vector3.Distance(_points[i - 1], _points[i]);
            if (distance <= segment)
            {
                value = Vector3.Lerp(_points[i - 1], _points[i], segment > 0f ? distance / segment : 1f);
                break;
            }
            distance -= segment;
        }

        switch (_kind)
        {
            case Kind.Move:
                transform.position = value;
                break;
            case Kind.Scale:
                transform.localScale = value;
                break;
            case Kind.Rotate:
                transform.eulerAngles = value;
                break;
        }
    }

    private void Complete()
    {
        Destroy(this);
        if (_args.Contains("oncomplete"))
        {
            GameObject target = _args.Contains("oncompletetarget") ? (GameObject)_args["oncompletetarget"] : gameObject;
            if (_args.Contains("oncompleteparams"))
            {
                target.SendMessage((string)_args["oncomplete"], _args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                target.SendMessage((string)_args["oncomplete"], SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}

/// <summary>Stand-in for iTween's path editor component; only its registry of named paths is used.</summary>
public class iTweenPath : MonoBehaviour
{
    public static Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();
}

/// <summary>Stand-in for iTween's visual-editor event component; only the type is used.</summary>
public class iTweenEvent : MonoBehaviour
{
}
