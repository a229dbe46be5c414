// Stand-in for the device's screen: prints the active UI as text for the start's `show`.
using System.Text;
using UnityEngine;

public static class ScreenText
{
	/// <summary>Each active object with a label, sprite, slider, toggle, input, open popup list or click handler, indented by depth.</summary>
	public static string Show()
	{
		var sb = new StringBuilder();
		foreach (GameObject root in Engine.Roots)
			Walk(root.transform, 0, sb, false);
		return sb.ToString();
	}

	static void Walk(Transform t, int depth, StringBuilder sb, bool printed)
	{
		if (!t.gameObject.activeSelf) return;
		string value = Value(t.gameObject);
		if (value != null)
		{
			// Under an object that shows nothing (a button, a panel), the parent's name comes first.
			sb.Append(' ', depth * 2);
			if (t.parent != null && !printed) sb.Append(t.parent.name).Append('/');
			sb.Append(t.name).Append(value).Append('\n');
		}
		foreach (Transform child in t)
			Walk(child, value != null ? depth + 1 : depth, sb, value != null);
	}

	static string Value(GameObject go)
	{
		var sb = new StringBuilder();
		UILabel label = go.GetComponent<UILabel>();
		if (label != null && label.enabled) sb.Append(" label=\"").Append(label.text).Append('"');
		UISprite sprite = go.GetComponent<UISprite>();
		if (sprite != null && sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName)) sb.Append(" sprite=").Append(sprite.spriteName);
		UISlider slider = go.GetComponent<UISlider>();
		if (slider != null && (slider.foregroundWidget == null || slider.foregroundWidget.enabled)) sb.Append(" slider=").Append(slider.value.ToString("0.##"));
		UIToggle toggle = go.GetComponent<UIToggle>();
		if (toggle != null) sb.Append(" toggle=").Append(toggle.value ? "on" : "off");
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (go.GetComponent<UIButton>() != null || (listener != null && listener.onClick != null)) sb.Append(" [click]");
		UIInput input = go.GetComponent<UIInput>();
		if (input != null) sb.Append(" input=\"").Append(input.value).Append('"');
		UIPopupList popup = go.GetComponent<UIPopupList>();
		if (popup != null && popup.isOpen) sb.Append(" list=[").Append(string.Join(", ", popup.items)).Append(']');
		return sb.Length > 0 ? sb.ToString() : null;
	}
}
