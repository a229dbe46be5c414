// Stand-in for NGUI 3.x UIButton: runs its onClick list on a click while enabled; isEnabled switches its collider (a disabled button takes no taps).
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] bool mColliderEnabled = true;

	// True while the button's collider is on, i.e. while UICamera can hit it.
	public bool acceptsTouch
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled && mColliderEnabled : mColliderEnabled;
		}
	}

	public override bool isEnabled
	{
		get { return enabled && acceptsTouch; }
		set
		{
			mColliderEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
		}
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}
