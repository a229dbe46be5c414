/*
 * Variant boss that follows the map curve itself and handles its own death. Because this
 * UpdatePosition never sets height, it stays at 0. The boss keeps its hp bar shown, flashes a tint
 * on damage, and pins its z ahead of the player only while the player is not charging. On death it
 * plays its sound, spawns one drop at its position and destroys itself once the die clip ends. Its
 * empty OnDestroy replaces the base reset of the encounter flag and player speed.
 */
using UnityEngine;
using Assets.Scripts.InfoGame;

class BossCavalry : BossBase
{

    private AudioSource _enemyDead;
    private bool bDefeated;

    /// <summary>
    /// This does not call the base, so the boss panel's health ratio is not updated here.
    /// </summary>
    protected override void CustomDamage()
    {
        if (_health.invincible)
		{
		    return;
		}

		DisplayHpBar(true);
		
        if (textureColorChange != null)
        {
            // A 0.05 s tint flash.
            textureColorChange.SetStartShow(0.05f, new Color(0.8f, 0.2f, 0.2f), true);
        }
    }

    protected override void CustomIdle(Vector3 player_forward, Vector3 toward_barrier)
    {
        DisplayHpBar(true);
        base.CustomIdle(player_forward, toward_barrier);
    }

    protected override void UpdatePosition()
    {
        if (ShootManager.instance == null)
        {
			return;
		}

        // While the player is charging, z is left unchanged instead of following the player.
        if (!PlayerShoot.instance.d_isCharging)
        {
			transform.position = new Vector3(transform.position.x, transform.position.y, ShootManager.instance.playerTransform.position.z + barrierData.displayDistance);
        }

        // One-time setup. Unlike BossBase, it leaves height at 0 and skips the hint, audio,
        // encounter flag, player speed and message steps.
        if (d_isFirst)
        {
            MapScript nextMap = MapLoop.instance.GetNextMapScript();
            if (transform.position.z > nextMap.transform.position.z)
	        {
                bezierScript = nextMap;
	        }
            zState = bezierScript.transform.position.z;

            // Same Type 1 entry run as BossBase: lastZ starts at -|Range| and climbs at |Speed|.
            bool res = GameDataMng.GameInfo.TrackConfig.TryGetValue(bossInfo.TrackEntry, out entryTrack);
			if(res && entryTrack != null)
			{
				if(entryTrack.Type == 1)
				{
					lastZ = -Mathf.Abs(entryTrack.Range);
					speedZ = Mathf.Abs(entryTrack.Speed);
				}
			}

            d_isFirst = false;
        }
    }

    protected override void CustomDie()
    {
		_enemyDead = gameObject.GetComponent<AudioSource>();
		if(_enemyDead != null)
		{
            _enemyDead.volume = GameDataMng.UserSetting.AudioVolume;
			_enemyDead.Play();
		}
		
        DisplayHpBar(false);
        DisplayBody(false, true);
        GameScore.kills++;
        // The drop spawns at death, before the die clip plays.
        ApplyDrop();
        // Without a die clip the object is destroyed at once; otherwise CustomDead waits for the
        // clip to finish.
        if (barrierAnimation != null && barrierAnimation.m_animDie != null)
        {
            barrierAnimation.OnDie();
        }
        else
        {
            Destroy(gameObject);
        }
        d_state = BarrierState.Dead;
    }

    protected override void CustomDead()
    {
        if (barrierAnimation != null && barrierAnimation.m_animDie != null && !barrierAnimation.IsDying())
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The empty override keeps BossBase from resetting the encounter flag and player speed when
    /// this boss is destroyed.
    /// </summary>
    protected override void OnDestroy()
    {
    }

    protected override void ApplyDrop()
    {
        // One drop chosen by GetOneDrop, placed at the boss position; this override has no
        // Infinite-mode check.
        if (barrierData.hasDrop)
        {
            string key = barrierData.GetOneDrop();
            DropData dd = Database.instance.dropDB.getDropData(key);
            if (dd != null)
            {
                GameObject prefab = Resources.Load<GameObject>(dd.prefab);
                GameObject drop = (GameObject)Instantiate(prefab, _transform.position, Quaternion.identity);
                if (drop != null)
                {
                    drop.transform.parent = _transform.parent;
                    Drop d = drop.GetComponent<Drop>();
                    d.dropData = dd;
                }
            }
        }
    }
}
