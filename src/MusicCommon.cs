using UnityEngine;

/// <summary>
/// One-shot sound effects by name: Resources "Audios/" + name on a temporary object, played at the
/// user's sound-effect volume and destroyed when the clip has finished.
/// </summary>
public static class MusicCommon
{
	public static void CreateNewMusic(string name)
	{
		AudioClip clip = Resources.Load<AudioClip>("Audios/" + name);
		if(clip == null)
		{
			Debug.LogWarning("MusicCommon: no clip Audios/" + name);
			return;
		}

		GameObject go = new GameObject("Music_" + name);
		AudioSource source = go.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.loop = false;
		source.clip = clip;
		source.volume = GameDataMng.UserSetting != null ? GameDataMng.UserSetting.AudioVolume : 1f;
		source.Play();

		Object.Destroy(go, clip.length);
	}
}
