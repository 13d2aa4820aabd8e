// Stand-in for iTween: MoveTo moves the object's y over time (after the delay, local or world);
// the ease type is not modelled.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
    static Dictionary<GameObject, System.Action> moving = new Dictionary<GameObject, System.Action>();

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        // Without a y entry the target is y 0, since Convert.ToSingle(null) gives 0, while iTween
        // leaves an axis it is not given unchanged.
        float to = System.Convert.ToSingle(args["y"]), time = System.Convert.ToSingle(args["time"] ?? 1f);
        float delay = System.Convert.ToSingle(args["delay"] ?? 0f), t = -delay, from = 0;
        bool local = args["islocal"] is bool b && b, started = false;
        if (moving.TryGetValue(target, out var old)) Engine.tweens.Remove(old);
        System.Action step = null;
        step = () =>
        {
            if (target == null) { Engine.tweens.Remove(step); return; }
            t += Time.deltaTime;
            if (t < 0) return;
            var p = local ? target.transform.localPosition : target.transform.position;
            if (!started) { from = p.y; started = true; }
            p.y = time <= 0 || t >= time ? to : from + (to - from) * t / time;
            if (local) target.transform.localPosition = p; else target.transform.position = p;
            if (t >= time) { Engine.tweens.Remove(step); moving.Remove(target); }
        };
        moving[target] = step;
        Engine.tweens.Add(step);
    }
}
