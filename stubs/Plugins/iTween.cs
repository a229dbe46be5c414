// Stand-in for iTween: a MonoBehaviour put on the target by the static API; it moves/rotates/scales/fades the object over "time" after "delay"
// on the game clock with the easing named, and calls "onstart"/"oncomplete" by name on their targets.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only three easings exist here; iTween's EaseType has many more, such as easeInQuad and
	/// easeOutBounce.
	/// </summary>
	public enum EaseType { linear, spring, easeOutExpo }
	public enum LoopType { none, loop }

	enum Kind { MoveTo, MoveBy, RotateTo, ScaleTo, FadeTo }

	Kind kind;
	Dictionary<string, object> args;
	float time = 1f, delay, runningTime, delayLeft;
	EaseType easeType = EaseType.easeOutExpo;
	LoopType loopType = LoopType.none;
	bool isLocal, started, running, targetsMade;
	Vector3 from, to, movedBy;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		// An odd count throws here; iTween's own Hash logs an error and returns null instead.
		if (args.Length % 2 != 0) throw new ArgumentException("iTween.Hash needs key/value pairs");
		for (int i = 0; i < args.Length; i += 2) table.Add(args[i], args[i + 1]);
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.MoveTo, args); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, Kind.MoveBy, args); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Kind.RotateTo, args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.ScaleTo, args); }
	public static void FadeTo(GameObject target, float alpha, float time) { Launch(target, Kind.FadeTo, Hash("alpha", alpha, "time", time)); }

	static void Launch(GameObject target, Kind kind, Hashtable hash)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = new Dictionary<string, object>();
		foreach (DictionaryEntry e in hash) tween.args[e.Key.ToString().ToLowerInvariant()] = e.Value;
		if (tween.Has("time")) tween.time = tween.Float("time");
		if (tween.Has("delay")) tween.delay = tween.Float("delay");
		if (tween.Has("easetype")) tween.easeType = tween.Enum<EaseType>("easetype");
		if (tween.Has("looptype")) tween.loopType = tween.Enum<LoopType>("looptype");
		tween.isLocal = (tween.Has("islocal") && Convert.ToBoolean(tween.args["islocal"])) || (tween.Has("local") && Convert.ToBoolean(tween.args["local"]));
		tween.delayLeft = tween.delay;
	}

	bool Has(string key) { return args.ContainsKey(key) && args[key] != null; }
	float Float(string key) { return Convert.ToSingle(args[key]); }
	T Enum<T>(string key) where T : struct { object v = args[key]; return v is T ? (T)v : (T)System.Enum.Parse(typeof(T), v.ToString(), true); }

	void Update()
	{
		if (args == null) return;
		if (!started)
		{
			// Always on Time.deltaTime; iTween reads an "ignoretimescale" key to run on real time,
			// which has no effect here.
			delayLeft -= Time.deltaTime;
			if (delayLeft > 0f) return;
			started = true;
			TweenStart();
		}
		if (!running) return;
		runningTime += Time.deltaTime;
		if (time <= 0f || runningTime >= time) TweenComplete();
		else Apply(runningTime / time);
	}

	void TweenStart()
	{
		CallBack("onstart");
		if (!targetsMade)
		{
			targetsMade = true;
			StopOthers();
			MakeTargets();
		}
		running = true;
	}

	// A newer tween of the same kind on the object replaces the running ones.
	void StopOthers()
	{
		foreach (iTween other in GetComponents<iTween>())
			if (other != this && other.kind == kind && other.running) { other.running = false; other.args = null; Destroy(other); }
	}

	void MakeTargets()
	{
		switch (kind)
		{
			case Kind.MoveTo:
				from = isLocal ? transform.localPosition : transform.position;
				to = Target("position", from);
				break;
			case Kind.MoveBy:
				from = Vector3.zero;
				to = Target("amount", Vector3.zero);
				break;
			case Kind.RotateTo:
				from = isLocal ? transform.localEulerAngles : transform.eulerAngles;
				to = Target("rotation", from);
				to = new Vector3(ShortestTo(from.x, to.x), ShortestTo(from.y, to.y), ShortestTo(from.z, to.z));
				break;
			case Kind.ScaleTo:
				from = transform.localScale;
				to = Target("scale", from);
				break;
			case Kind.FadeTo:
				Renderer r = GetComponentInChildren<Renderer>();
				from = new Vector3(r != null ? r.material.color.a : 1f, 0f, 0f);
				to = new Vector3(Has("alpha") ? Float("alpha") : Has("amount") ? Float("amount") : 0f, 0f, 0f);
				break;
		}
	}

	// The value of a key (a Vector3, or a Transform for position/rotation/scale), with "x"/"y"/"z" overriding single axes.
	Vector3 Target(string key, Vector3 start)
	{
		Vector3 v = start;
		if (Has(key))
		{
			object o = args[key];
			Transform t = o as Transform;
			if (t != null)
				v = kind == Kind.RotateTo ? (isLocal ? t.localEulerAngles : t.eulerAngles)
					: kind == Kind.ScaleTo ? t.localScale : (isLocal ? t.localPosition : t.position);
			else v = (Vector3)o;
		}
		if (Has("x")) v.x = Float("x");
		if (Has("y")) v.y = Float("y");
		if (Has("z")) v.z = Float("z");
		return v;
	}

	static float ShortestTo(float start, float end)
	{
		float d = (end - start) % 360f;
		if (d > 180f) d -= 360f;
		else if (d < -180f) d += 360f;
		return start + d;
	}

	void Apply(float percentage)
	{
		Vector3 v = new Vector3(Ease(from.x, to.x, percentage), Ease(from.y, to.y, percentage), Ease(from.z, to.z, percentage));
		switch (kind)
		{
			case Kind.MoveTo:
				if (isLocal) transform.localPosition = v; else transform.position = v;
				break;
			case Kind.MoveBy:
				Vector3 step = v - movedBy;
				movedBy = v;
				// Always moves along the object's own axes; iTween's MoveBy also reads a "space"
				// key, which is ignored here.
				transform.position = transform.position + transform.rotation * step;
				break;
			case Kind.RotateTo:
				if (isLocal) transform.localRotation = Quaternion.Euler(v); else transform.rotation = Quaternion.Euler(v);
				break;
			case Kind.ScaleTo:
				transform.localScale = v;
				break;
			case Kind.FadeTo:
				foreach (Renderer r in GetComponentsInChildren<Renderer>())
				{
					Color c = r.material.color;
					c.a = v.x;
					r.material.color = c;
				}
				break;
		}
	}

	float Ease(float start, float end, float t)
	{
		if (t >= 1f) return end;
		switch (easeType)
		{
			case EaseType.spring:
				t = Mathf.Clamp01(t);
				t = (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
				return start + (end - start) * t;
			case EaseType.easeOutExpo:
				return start + (end - start) * (1f - Mathf.Pow(2f, -10f * t));
			default:
				return start + (end - start) * t;
		}
	}

	void TweenComplete()
	{
		Apply(1f);
		if (loopType == LoopType.none)
		{
			running = false;
			Destroy(this);
		}
		else
		{
			// Loop: back to the start values, then (after the delay again) a new run that calls onstart again.
			runningTime = 0f;
			movedBy = Vector3.zero;
			if (kind != Kind.MoveBy) Apply(0f);
			started = false;
			running = false;
			delayLeft = delay;
		}
		CallBack("oncomplete");
	}

	void CallBack(string key)
	{
		if (!Has(key)) return;
		GameObject target = Has(key + "target") ? args[key + "target"] as GameObject : gameObject;
		object param = Has(key + "params") ? args[key + "params"] : null;
		if (target != null) Engine.Send(target, args[key].ToString(), param);
	}
}
