/*
 * Sets up a shooting run in Start: creates fresh battle info, falls back to a test user when no
 * user data is loaded, spawns the UI prefab and the selected role's prefab, copies the role's
 * bonuses and speed into score and battle state, resets kills and score, and starts in Idle with
 * music scaled by the user's volume.
 */
using UnityEngine;

[AddComponentMenu("Shoot/Shoot Manager")] 
public class ShootManager : MonoBehaviour
{
	public static ShootManager instance{get;set;}

	public ShootStatus gameStatus{get;set;}

	public GameObject playerGameObject{ get;set;} //player game object
	public Transform playerTransform{ get;set;} //player position
	public PlayerShoot playerScript{get;set;}

	void Start()
	{
		// Set in Start rather than Awake, so it is still null during other objects' Awake.
		instance = this;

		GameDataMng.BattleInfo = new BattleInfo();
		if(GameDataMng.UserInfo == null)
		{
			AppInfo.Get().Init ();
			GameDataMng.GameInfo = new GameInfo(); 
			Database.instance.myInit();
			GameDataMng.UserInfo = UserInfo.Load("Test");
			GameDataMng.UserSetting = Setting.Load();
		}
       
		//load player data
		string  prefab = "UI/Prefab/pfShoot";
		prefab += "_169";
		
		GameObject obj = Resources.Load<GameObject>(prefab);
		Instantiate(obj);

		Debug.Log ("role " + GameDataMng.UserInfo.RoleSelected + " is selected");
		PlayerData roleData = GameDataMng.UserInfo.GetRoleSelected();


		GameObject gameObjectPref = Resources.Load<GameObject>(roleData.prefab);
		playerGameObject = Instantiate(gameObjectPref) as GameObject;
		if(playerGameObject != null)
		{
			playerGameObject.name = gameObjectPref.name;
			playerTransform = playerGameObject.transform;
			playerScript = playerGameObject.GetComponent<PlayerShoot>();
		}

		playerScript.playerData = roleData;

		// add the add power of role;
		RoleInfo roleInfo = GameDataMng.UserInfo.GetOneRoleInfo(roleData.id);
		GameScore.maxHp = roleInfo.GetHp ();
		// The role's score add is a percentage: 20 gives a multiplier of 1.2.
		GameScore.ScoreBonus = 1.0f + roleInfo.GetScoreAdd()/100.0f;
		GameScore.ExpBonus = roleInfo.GetExpAdd();

		GameDataMng.BattleInfo.Speed = playerScript.playerData.speed;

		GameScore.kills = 0;
		GameScore.score = 0;

		gameStatus = ShootStatus.Idle;

		if(audio)
		{
			audio.volume *= GameDataMng.UserSetting.MusicVolume;
			audio.Play();
		}
		MissionManager.Share.Revert();       
	}

	public void SetAudio(bool enable)//确保设置中音乐控制开关起作用
	{
		if(audio)
		{
			if(enable)
				audio.Play();
			else
				audio.Stop();
		}
	}

	void Reset()
	{
		// Unity calls Reset in the editor when the component is added or reset, so a
		// MapLightMapManager is added along with it.
		gameObject.AddComponent<MapLightMapManager>();
	}
}
