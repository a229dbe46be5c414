/*
 * Caps the frame rate, ensures MainManager exists, and instantiates the scene's state prefab,
 * which is loaded from Resources by the loaded scene's name. It then plays any attached audio
 * scaled by the user's music volume.
 */
using UnityEngine;

/// <summary>
/// Handle all the main menu stuffs
/// </summary>
[AddComponentMenu("Manager/Main Menu Manager")]
public class MainMenuManager : MonoBehaviour
{
	public static MainMenuManager instance;
	
	public static bool isLoading = true;
	
    void Awake(){
		instance = this;
    }

	void Start()
	{
        Application.targetFrameRate = 60;

		MainManager.getInstance();

        // For a scene named "Menu" the path becomes "UI/Prefab/pfMenu_state".
        var path = "UI/Prefab/pf" + Application.loadedLevelName;
        path += "_state";
        var prefab = Resources.Load<GameObject>(path);

        var state = Instantiate(prefab) as GameObject;
        state.name = prefab.name;
		
		if (audio)
		{
			audio.volume *= GameDataMng.UserSetting.MusicVolume;
			audio.Play();
		}
	}

	void StartDownload()
	{
		FileManager.Get().GetVersion();
	}
	
	public void SetAudio(bool enable)
	{
		if (audio)
		{
			if (enable)
				audio.Play();
			else
				audio.Stop();
		}
	}
}
