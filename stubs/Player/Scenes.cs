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

		Engine.RegisterScene("ShootLevel_2_1", () =>
		{
			GameObject manager = new GameObject("ShootManager");
			manager.AddComponent<AudioSource>();
			manager.AddComponent<ShootManager>();
			new GameObject("GameScore").AddComponent<GameScore>();
			// Ground layer 11 (the map segments' ground boxes), read by the revive's ground search.
			MapLoop loop = new GameObject("MapLoop").AddComponent<MapLoop>();
			loop.m_spawnLength = 5f;
			loop.m_groundLayer = 1 << 11;
			// The endless run's map count (StatePrepare: SetMapNumber(39)): the mail mission draws from the first three
			// missions over the first two thirds of it.
			loop.mapNumber = 39;
			GameObject lines = new GameObject("SpeedLine");
			SpeedLine speedLine = lines.AddComponent<SpeedLine>();
			speedLine.lineLength = 20f;
			speedLine.lineFirst = new GameObject("LineFirst").transform;
			speedLine.lineFirst.parent = lines.transform;
			speedLine.lineSecond = new GameObject("LineSecond").transform;
			speedLine.lineSecond.parent = lines.transform;
			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<Animation>();
			camera.AddComponent<BlurEffect>().enabled = false;
			camera.AddComponent<FollowPlayer>();
		});
	}
}
