// Stand-in for NGUI 3.x UIPopupList: a drop-down list of items; Show opens it, choosing an item sets value and runs onChange and onSelectionChange.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : UIWidgetContainer
{
	public delegate void LegacyEvent(string val);

	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[NonSerialized] public LegacyEvent onSelectionChange;
	[SerializeField] string mSelectedItem;
	[NonSerialized] bool mOpen;

	public bool isOpen { get { return mOpen; } }

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (value == null || current != null) return;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
				if (onSelectionChange != null) onSelectionChange(value);
			}
			finally { current = null; }
		}
	}

	public string selection { get { return value; } set { this.value = value; } }

	public void AddItem(string text) { items.Add(text); }

	public void Clear() { items.Clear(); }

	public void Show()
	{
		if (enabled && gameObject.activeInHierarchy && items.Count > 0) mOpen = true;
	}

	public void Close() { mOpen = false; }

	void OnClick()
	{
		if (mOpen) Close(); else Show();
	}

	// The player taps an item of the list.
	public void Choose(string item)
	{
		if (!items.Contains(item))
			throw new ArgumentException("UIPopupList '" + name + "' has no item '" + item + "' (items: " + string.Join(", ", items) + ")");
		mOpen = false;
		value = item;
	}
}
