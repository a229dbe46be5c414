// Stand-in for NGUI 3.x UIInput: a text field; keeps its value (shown on its label, starred for passwords), runs onChange on a change and onSubmit on submit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : UIWidgetContainer
{
	public enum InputType { Standard, AutoCorrect, Password }

	public static UIInput current;

	public UILabel label;
	public InputType inputType = InputType.Standard;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			value = value ?? "";
			if (mValue == value) return;
			mValue = value;
			if (label != null) label.text = inputType == InputType.Password ? new string('*', mValue.Length) : mValue;
			Run(onChange);
		}
	}

	// The player pressed Enter (or Done on the keyboard).
	public void Submit() { Run(onSubmit); }

	void Run(List<EventDelegate> list)
	{
		if (current != null) return;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = null; }
	}
}
