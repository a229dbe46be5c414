/*
 * Runs an enemy that stays in place. While ahead of the player it shows the HP bar once the enemy
 * has been hit, and after being passed it is disposed. Within attack range it starts an attack
 * with a half-volume sound and a restarted effect. On death it plays a death clip, records mission
 * counts, and then runs the base death handling.
 */
using UnityEngine;

[AddComponentMenu("Barrier/Static Enemy")]
public class StaticEnemy : Barrier 
{
	public GameObject attackEffect;

    void Start()
    {
        InitBarrier();
        
		// The object's existing AudioSource is used for the attack sound.
		_enemyKill = gameObject.GetComponent<AudioSource>();
    }

    AudioSource _enemyKill;
    AudioSource _enemyDead;
    protected override void CustomIdle(Vector3 player_forward, Vector3 toward_barrier)
    {
       	// 判断玩家是否在杀手的前方区域
        float dotProduct = Vector3.Dot (player_forward, toward_barrier);

        // 玩家在杀手的前方区域（屏幕右方）
        if(dotProduct > 0)
        {
			if(null != gameObject.GetComponent<Health>())
            {
                Health health = gameObject.GetComponent<Health>();
                if(!health.IsFirstHit())
                {
                    DisplayHpBar(true);
                    UpdateHpBar();
                }
            }
        }
        else
        {
			DisplayHpBar(false);
            this.d_state = BarrierState.Disposed;
        }

		// An attack only starts when none is already playing, so the sound and effect do not
		// restart every frame.
		if(toward_barrier.magnitude < this.barrierData.attackAnimate && null != barrierAnimation &&
            !barrierAnimation.IsAttacking())
		{
            if(null != attackEffect)
            {
                if (_enemyKill != null)
                {
                    _enemyKill.volume = GameDataMng.UserSetting.AudioVolume * 0.5f;
                    _enemyKill.Play();
                }
                attackEffect.SetActive(false);
                attackEffect.SetActive(true);
            }
			this.barrierAnimation.OnAttack();
		}
    }

    protected override void CustomDie()
    {
        // The death sound gets a newly added AudioSource, so the attack source is left as it is.
        _enemyDead = gameObject.AddComponent<AudioSource>();
        AudioClip clip = Resources.Load("Audios/FrSold_1_Dide") as AudioClip;
        _enemyDead.clip = clip;
        _enemyDead.volume = GameDataMng.UserSetting.AudioVolume * 0.5f;
        _enemyDead.Play();
        GameRuntimeData.SetMission("Soldier", 1);
        MissionManager.Share.Count("KnifeWielding");
        string name = gameObject.name;
        // Enemies whose object name contains this text also count toward a second mission.
        if (name.Contains("FreeSoldier6"))
        {
            MissionManager.Share.Count("BlackMan");
        }

        // The base death handling runs last, after the sound and mission counts.
        base.CustomDie();
    }
}
