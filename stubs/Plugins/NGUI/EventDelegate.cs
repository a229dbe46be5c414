// Stand-in for NGUI 3.x EventDelegate: a callback kept in a list (onClick, onChange, onFinished) and run by Execute.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Serialisable as NGUI's: a callback on a MonoBehaviour is kept as target + method, so a copy made by Instantiate calls the copy's target.
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public bool oneShot;
	MonoBehaviour mTarget;
	MethodInfo mMethod;
	Callback mCallback;

	public EventDelegate(Callback call)
	{
		mCallback = call;
		mTarget = call != null ? call.Target as MonoBehaviour : null;
		mMethod = (object)mTarget != null ? call.Method : null;
	}

	public bool isValid { get { return (object)mTarget != null ? mTarget != null : mCallback != null; } }

	public bool Execute()
	{
		if ((object)mTarget == null)
		{
			if (mCallback == null) return false;
			mCallback();
			return true;
		}
		if (mTarget == null) return false;   // the target was destroyed
		if (mCallback != null && ReferenceEquals(mCallback.Target, mTarget)) mCallback();
		else ((Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, mMethod))();
		return true;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list)
			if (d.mCallback == callback) return d;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		list.Clear();
		return Add(list, callback);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		return list != null && list.RemoveAll(d => d.mCallback == callback) > 0;
	}

	// Runs every delegate of the list once (on a copy, so a callback may change the list); one-shot ones are removed.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
		{
			d.Execute();
			if (d.oneShot) list.Remove(d);
		}
	}
}
