// Stand-in for the iTween asset: MoveTo/ValueTo tweens run frame by frame and call their onupdate/oncomplete messages.
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInCubic, easeOutCubic }

    string kind;
    Hashtable args;
    Vector3 from, to;
    float duration, delay, elapsed;
    bool paused, finished;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i].ToString().ToLowerInvariant()] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        var to = args["position"] is Transform t ? t.position : (Vector3)args["position"];
        var from = target.transform.position;
        var time = args.ContainsKey("speed") ? Vector3.Distance(from, to) / ToFloat(args["speed"]) : ToFloat(args["time"] ?? 1f);
        Launch(target, "move", args, from, to, time);
    }

    /// <summary>
    /// Only numeric from and to are read, where iTween also tweens vectors, colors and rects.
    /// </summary>
    public static void ValueTo(GameObject target, Hashtable args) =>
        Launch(target, "value", args, new Vector3(ToFloat(args["from"]), 0f), new Vector3(ToFloat(args["to"]), 0f), ToFloat(args["time"] ?? 1f));

    public static void Pause(GameObject target) { foreach (var tw in target.GetComponents<iTween>()) tw.paused = true; }
    public static void Resume(GameObject target) { foreach (var tw in target.GetComponents<iTween>()) tw.paused = false; }

    static float ToFloat(object o) => System.Convert.ToSingle(o);

    static void Launch(GameObject target, string kind, Hashtable args, Vector3 from, Vector3 to, float time)
    {
        foreach (var old in target.GetComponents<iTween>().Where(x => x.kind == kind && !x.finished)) { old.finished = true; Destroy(old); }
        var tw = target.AddComponent<iTween>();
        tw.kind = kind;
        tw.args = args;
        tw.from = from;
        tw.to = to;
        tw.duration = float.IsNaN(time) || float.IsInfinity(time) ? 0f : time;
        tw.delay = args.ContainsKey("delay") ? ToFloat(args["delay"]) : 0f;
    }

    void Update()
    {
        if (paused || finished) return;
        elapsed += Time.deltaTime;
        if (elapsed < delay) return;
        float t = duration <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / duration);
        // A missing easetype gives linear here, where iTween defaults to easeOutExpo.
        var ease = args["easetype"] is EaseType e ? e : EaseType.linear;
        float k = ease == EaseType.easeInCubic ? t * t * t : ease == EaseType.easeOutCubic ? 1f - (1f - t) * (1f - t) * (1f - t) : t;
        var v = from + (to - from) * k;
        if (kind == "move") transform.position = v;
        else Message("onupdate", v.x);
        if (t < 1f) return;
        finished = true;
        Destroy(this);
        Message("oncomplete", args["oncompleteparams"]);
    }

    void Message(string key, object arg)
    {
        if (!(args[key] is string method)) return;
        var target = args[key + "target"] as GameObject ?? gameObject;
        Engine.SendMessage(target, method, arg);
    }
}
