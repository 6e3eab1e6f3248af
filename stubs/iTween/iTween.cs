// Stand-in for the iTween library: MoveTo, MoveBy, ScaleTo and ValueTo tweens that advance every
// frame and send onupdate and oncomplete by SendMessage, with the eases the scripts name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class iTween
{
	/// <summary>
	/// Only five of iTween's ease types exist here, so any other name passed as a string makes
	/// Enum.Parse throw; the iTween library knows many more.
	/// </summary>
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeOutCubic, easeOutBack }

	private class Tween
	{
		public GameObject target;
		public string kind;
		public Hashtable args;
		public float delay, time, elapsed;
		public bool started;
		public Vector3 from, to;
		public EaseType ease;
	}

	private static readonly List<Tween> _tweens = new List<Tween>();

	static iTween() { World.AfterUpdate += Tick; }

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Add(target, "move", args); }
	public static void MoveBy(GameObject target, Hashtable args) { Add(target, "moveby", args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Add(target, "scale", args); }
	public static void ValueTo(GameObject target, Hashtable args) { Add(target, "value", args); }

	public static void Stop(GameObject target) { _tweens.RemoveAll(t => t.target == target); }
	public static void StopByName(GameObject target, string name)
	{
		_tweens.RemoveAll(t => t.target == target && (string)t.args["name"] == name);
	}

	private static float Float(Hashtable args, string key, float def)
	{
		return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : def;
	}

	private static void Add(GameObject target, string kind, Hashtable args)
	{
		// A missing easetype gives linear in this stub, while iTween itself falls back to its
		// default ease, easeOutExpo.
		object ease = args["easetype"];
		_tweens.Add(new Tween
		{
			target = target,
			kind = kind,
			args = args,
			time = Float(args, "time", 1f),
			delay = Float(args, "delay", 0f),
			ease = ease == null ? EaseType.linear : ease is EaseType ? (EaseType)ease : (EaseType)Enum.Parse(typeof(EaseType), (string)ease)
		});
	}

	private static Vector3 Target(Hashtable args, string key, Vector3 from)
	{
		// This stub only accepts a Vector3 for position or scale, where iTween also accepts a
		// Transform.
		Vector3 to = args.ContainsKey(key) ? (Vector3)args[key] : from;
		return new Vector3(Float(args, "x", to.x), Float(args, "y", to.y), Float(args, "z", to.z));
	}

	private static void Start(Tween t)
	{
		t.started = true;
		Transform tr = t.target.transform;
		if (t.kind == "move") { t.from = tr.position; t.to = Target(t.args, "position", t.from); }
		else if (t.kind == "moveby") { t.from = tr.position; t.to = t.from + new Vector3(Float(t.args, "x", 0f), Float(t.args, "y", 0f), Float(t.args, "z", 0f)); }
		else if (t.kind == "scale") { t.from = tr.localScale; t.to = Target(t.args, "scale", t.from); }
		else { t.from = new Vector3(Float(t.args, "from", 0f), 0f, 0f); t.to = new Vector3(Float(t.args, "to", 0f), 0f, 0f); }
	}

	private static float Ease(EaseType e, float t)
	{
		switch (e)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case EaseType.easeOutCubic: return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
			case EaseType.easeOutBack: { const float s = 1.70158f; t -= 1f; return t * t * ((s + 1f) * t + s) + 1f; }
			default: return t;
		}
	}

	private static void Tick()
	{
		foreach (Tween t in _tweens.ToList())
		{
			if (!_tweens.Contains(t)) continue;
			if (t.target == null) { _tweens.Remove(t); continue; }
			if (!t.target.activeInHierarchy) continue;
			if (t.delay > 0f) { t.delay -= Time.deltaTime; continue; }
			if (!t.started) Start(t);
			t.elapsed += Time.deltaTime;
			float p = t.time <= 0f ? 1f : Mathf.Clamp01(t.elapsed / t.time);
			Vector3 v = Vector3.LerpUnclamped(t.from, t.to, Ease(t.ease, p));
			if (t.kind == "scale") t.target.transform.localScale = v;
			else if (t.kind != "value") t.target.transform.position = v;
			else if (t.args.ContainsKey("onupdate"))
				((GameObject)(t.args["onupdatetarget"] ?? t.target)).SendMessage((string)t.args["onupdate"], v.x);
			if (p < 1f) continue;
			_tweens.Remove(t);
			if (t.args.ContainsKey("oncomplete"))
				((GameObject)(t.args["oncompletetarget"] ?? t.target)).SendMessage((string)t.args["oncomplete"]);
		}
	}
}
