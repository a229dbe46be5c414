/*
 * Weapon that fires spreads of spawned bullets while fire is held and refills the shared ammo
 * count while fire is released. OnStartFire and OnStopFire toggle d_fireSwitch, the spout model
 * and the sound. Each frame, Update either fires through OnFire at the weapon's rate and spends
 * ammo from GameDataMng.BattleInfo, or returns ammo step by step counted from d_restoreTime. Every
 * change to the ammo count is pushed to GSModuleInput.SetBullet.
 */
using UnityEngine;

[AddComponentMenu("Weapon/Flame Thrower")]
public class FlameThrower : Weapon
{
    /// <summary>
    /// 火焰喷射器模型
    /// </summary>
    public GameObject flameSpout;
    /// <summary>
    /// 射线检测遮罩。
    /// </summary>
    public LayerMask hitLayers;

    /// <summary>
    /// Cached in Start and rotated on each shot to point the spout at the target.
    /// </summary>
    Transform d_flameTF;
    /// <summary>
    /// 子弹预制体。
    /// </summary>
    public GameObject bulletPrefab;

    /// <summary>
    /// 子弹生成坐标
    /// </summary>
    public Transform spawnPoint;

    /// <summary>
    /// 上枪实际时间
    /// </summary>
    float d_restoreTime;

    /// <summary>
    /// 是否枪口火焰是否立即销毁
    /// </summary>
    public bool flashStopInstantly;
    /// <summary>
    /// 是否立刻停止发射声音。
    /// </summary> 
    public bool audioStopInstantly;

    /// <summary>
    /// 上次射击的时间（可能为小数。保证射速的精确）
    /// </summary> 
    float d_lastFireTimeDouble = -1;
    /// <summary>
    /// 枪口的火焰短暂显示时间
    /// </summary>
    public float flashTime = 0.45f;

    protected override void Start()
    {
        base.Start();
        // The spout stays hidden until OnStartFire shows it.
        d_flameTF = flameSpout.transform;
        flameSpout.SetActive(false);
    }

    // called sequentially
    void OnEnable()
    {
        InheritOnEnable(true);

        //re-enable
        if (d_started)
        {
            // Clears any fire state left from before the weapon was disabled, so a re-enabled
            // flamethrower does not keep firing until a new start.
            d_fireSwitch = false;
            flameSpout.SetActive(false);
            if (_audio)
                _audio.Stop();
        }
    }

    // called sequentially
    void OnDisable()
    {
        InheritOnEnable(false);
    }

    void Update()
    {
        //"水柱"的朝向
        Vector3 spoutDir;
        bool bAimed;
        // spoutDir is used below as a world point, since the spout's position is subtracted from
        // it.
        bool isHit = GSModuleScore.instance.HitDetermine(weaponData.GetBaseData().range, out spoutDir, out bAimed);

        if (isHit)
        {
            AimedFS(bAimed);
        }
        // 前置条件 : 命中检测成功 + 当前射击状态开启 + 仍有弹药 + 当前时间在发射周期后

        if (isHit && d_fireSwitch && GameDataMng.BattleInfo.VolumeLeft > 0 &&
            Time.time > d_lastFireTimeDouble + 1f / weaponData.GetRate())
        {
            //水柱形
            d_flameTF.rotation = Quaternion.FromToRotation(Vector3.forward, spoutDir - d_flameTF.position);
			// 开启发射
            OnFire(spoutDir);
            // The next shot waits 1 / rate seconds, so a rate of 10 gives 0.1 s; the starting
            // value of -1 lets the first shot through at once.
            d_lastFireTimeDouble = Time.time;

            // 减少储备弹药
            --GameDataMng.BattleInfo.VolumeLeft;
            GSModuleInput.SetBullet(GameDataMng.BattleInfo.VolumeLeft / weaponData.GetVolume());
        }
        if (!d_fireSwitch)
        {
            // Refills one unit every duration / volume seconds, so duration 3 and volume 30 give
            // one unit per 0.1 s and a full tank after 3 s. Adding the step to d_restoreTime,
            // instead of setting it to now, lets later frames catch up on missed steps, one per
            // frame.
            if (Time.time >= d_restoreTime + weaponData.GetBaseData().duration / weaponData.GetVolume() &&
                GameDataMng.BattleInfo.VolumeLeft < weaponData.GetVolume()) //如果滞后时间计算完成
            {
                audioJam.Stop();
                ++GameDataMng.BattleInfo.VolumeLeft;
                GSModuleInput.SetBullet(GameDataMng.BattleInfo.VolumeLeft / weaponData.GetVolume());
                d_restoreTime += weaponData.GetBaseData().duration / weaponData.GetVolume();
            }
            // Returning here limits the empty-tank check below to the firing state.
            return;
		}
		//停止开火
		if (GameDataMng.BattleInfo.VolumeLeft <= 0)
		    flameSpout.SetActive(false);
    }

    public override void OnFire(Vector3 target)
    {//发射这一次子弹
        // Each of the bulletPerShell bullets aims from spawnPoint at the target, then turns by a
        // random pitch and yaw within plus or minus coneAngle degrees.
        for (int i = 0; i < weaponData.GetBaseData().bulletPerShell; ++i)
        {
            Quaternion offset = Quaternion.FromToRotation(Vector3.forward, target - spawnPoint.position);
            float coneAngle = weaponData.GetBaseData().coneAngle;
            Quaternion randomZ = Quaternion.Euler(Random.Range(-coneAngle, coneAngle), Random.Range(-coneAngle, coneAngle), 0);
            offset *= randomZ;
            GameObject obj = Spawner.Spawn(bulletPrefab, spawnPoint.position, offset);
            SpawnerPhysicalBullet bullet = obj.GetComponent<SpawnerPhysicalBullet>();
            bullet.Config(weaponData);
        }
		// 播放开火声音
        if (_audio & !audioStopInstantly)
            _audio.Play();

        //引发其他东西
        if (fireAnimate != null)
            fireAnimate();
    }

    public override void OnStartFire()
    {
        // Ignored while time is frozen, so input during a pause does not start the flame.
        if (Time.timeScale == 0f)
            return;

        d_fireSwitch = true;
		flameSpout.SetActive(true);
        // 播放声音
        if (_audio)
            _audio.Play();
    }

    public override void OnStopFire()
    {
        d_fireSwitch = false;
		flameSpout.SetActive(false);

        // Refill timing starts from release, so the first unit comes back one step after
        // OnStopFire.
        d_restoreTime = Time.time;
        // 停止声音
        if (_audio)
            _audio.Stop();
    }
}
