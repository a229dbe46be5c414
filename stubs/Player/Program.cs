// Stand-in for the Unity player: sets the data folder, loads "MainMenu", runs frames and reads the user's
// commands from standard input (see README). Debug.Log goes to standard error, `show` to standard output.
using System;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Program
{
	const float FrameTime = 1f / 60f;

	public static int Main(string[] args)
	{
		string data = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data");
		Console.OutputEncoding = Encoding.UTF8;
		Engine.Reset(Path.GetFullPath(data));
		Scenes.Register();
		Engine.LoadScene("MainMenu");
		Engine.Frame();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			int calls = AndroidJavaClass.Calls.Count;
			try
			{
				if (!Run(line)) return 0;
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
			// What the command made the device's Java side do (the back key, payment).
			for (int i = calls; i < AndroidJavaClass.Calls.Count; i++)
				if (AndroidJavaClass.Calls[i].Method != null) Console.WriteLine("device: " + AndroidJavaClass.Calls[i]);
		}
		return 0;
	}

	static bool Run(string line)
	{
		string[] w = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string rest = w.Length > 1 ? w[1].Trim() : "";
		switch (w[0])
		{
			case "wait": Wait(float.Parse(rest)); return true;
			case "frames": Engine.Frames(int.Parse(rest)); return true;
			case "click": NGUIHost.Click(Find(rest)); break;
			case "press": NGUIHost.Press(Find(rest)); break;
			case "release": NGUIHost.Release(Find(rest)); break;
			case "drag":
			{
				string[] a = Tail(rest, 2, out string path);
				NGUIHost.Drag(Find(path), new Vector2(float.Parse(a[0]), float.Parse(a[1])));
				break;
			}
			case "type":
			{
				int cut = rest.IndexOf(' ');
				NGUIHost.Type(Find(cut < 0 ? rest : rest.Substring(0, cut)), cut < 0 ? "" : rest.Substring(cut + 1));
				break;
			}
			case "select":
			{
				int cut = rest.LastIndexOf(' ');
				NGUIHost.Select(Find(rest.Substring(0, cut)), rest.Substring(cut + 1));
				break;
			}
			case "touch":
			{
				string[] a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				TouchPhase phase = a[0] == "down" ? TouchPhase.Began : a[0] == "up" ? TouchPhase.Ended : TouchPhase.Moved;
				Input.SetTouch(0, phase, new Vector2(float.Parse(a[1]), float.Parse(a[2])));
				break;
			}
			case "key": Input.SetKeyUp((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
			case "show": Console.Write(ScreenText.Show()); return true;
			case "pause": Engine.ApplicationPause(true); break;
			case "resume": Engine.ApplicationPause(false); break;
			case "quit": Engine.ApplicationQuit(); return false;
			default: Console.WriteLine("unknown command: " + w[0]); return true;
		}
		Engine.Frame();
		return true;
	}

	static string[] Tail(string s, int n, out string head)
	{
		string[] a = s.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		head = string.Join(" ", a, 0, a.Length - n);
		return a[(a.Length - n)..];
	}

	static GameObject Find(string path)
	{
		GameObject go = Engine.Find(path.Trim('"'));
		if (go == null) throw new Exception("no object " + path);
		return go;
	}

	/// <summary>Runs frames for the given seconds, paced on the wall clock.</summary>
	static void Wait(float seconds)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		// A Unity player runs frames continuously, while here frames run only when a command asks
		// for them; `wait` runs round(seconds × 60) frames and sleeps whenever it gets ahead of
		// the wall clock, so `wait 0.5` runs 30 frames over about half a second.
		int frames = Mathf.RoundToInt(seconds / FrameTime);
		for (int i = 1; i <= frames; i++)
		{
			Engine.Frame();
			int ahead = (int)(i * FrameTime * 1000 - clock.ElapsedMilliseconds);
			if (ahead > 0) Thread.Sleep(ahead);
		}
	}
}
