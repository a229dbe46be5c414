// Stand-in for the Unity scenes: the root objects each scene holds before any script runs.
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("MainMenu", () =>
		{
			GameObject root = new GameObject("MainMenuManager");
			root.AddComponent<AudioSource>();
			root.AddComponent<MainMenuManager>();
		});
	}
}
