/*
 * Makes a boss fall to the ground when it dies and then scatter a fixed spread of pickups.
 * CustomDie, after the shared BossBase death steps, gives the body a downward starting speed.
 * CustomDead then integrates that speed into both the transform and the inherited height until
 * height goes below zero, spawns crashExplode at ground level and later stops the animation. Once
 * the die clip exists and is no longer playing, the object spawns its pickups, destroys itself and
 * clears the boss-encounter flag.
 */
using UnityEngine;


namespace Assets.Scripts.Battle.Boss
{
    class BossHelicopter : BossBase
    {
        /// <summary>
        /// Set once height goes below zero; it switches CustomDead from falling to waiting.
        /// </summary>
        private bool d_crashGround = false;
        private Vector3 d_crashVelocity;
        private float d_crashGravity = 10.0f;
        /// <summary>
        /// Time.time of ground contact; the -10 start value is replaced before it is ever compared.
        /// </summary>
        private float d_crashTime = -10;
        /// <summary>
        /// Seconds after ground contact before barrierAnimation.OnStop is called.
        /// </summary>
        private float d_crashTimeout = 0.5f;
        /// <summary>
        /// Starting vertical speed in units per second; negative means falling.
        /// </summary>
        private float d_crashSpeed = -5;

        protected override void CustomDie()
        {
            base.CustomDie();

            MusicCommon.CreateNewMusic("BomMan_explode");

            // Starting speed is (0, -5, 0), so the fall begins at 5 units/s downward and gains 10
            // units/s each second from d_crashGravity.
            d_crashVelocity = Vector3.up * d_crashSpeed;
        }

        protected override void CustomDead()
        {
            if (d_crashGround)
            {
                // This is true on every call from 0.5 s after impact onward, so OnStop is called
                // each frame, not just once.
                if (Time.time > (d_crashTime + d_crashTimeout))
                {
                    barrierAnimation.OnStop();
                }
            }
            else
            {
                // height starts at the boss's hover offset and is lowered by the same amount as
                // the transform, so the fall ends once the body has sunk that far.
                if (height < 0)
                {
                    d_crashGround = true;
                    d_crashTime = Time.time;
                    // The explosion is placed at y = 0 under the boss, not at the boss's current
                    // height.
                    Spawner.Spawn(crashExplode, new Vector3(_transform.position.x, 0, _transform.position.z), Quaternion.identity);
                }
                else
                {
                    // Example at 50 fps: the first frame moves 5 × 0.02 = 0.1 down, then the speed
                    // becomes -5.2. Translate with one argument moves in the object's local space.
                    Vector3 velocity = d_crashVelocity * Time.deltaTime;
                    height += velocity.y;
                    _transform.Translate(velocity);

                    // Gravity is applied after the move, so each frame moves by the previous
                    // frame's speed.
                    d_crashVelocity.y -= d_crashGravity * Time.deltaTime;
                }
            }

            // Checked on every call, even while the body is still falling; it passes only when a
            // die clip exists and has finished. ApplyDrop runs before Destroy so the pickups use
            // the boss transform.
            if (barrierAnimation != null && barrierAnimation.m_animDie != null && !barrierAnimation.IsDying())
            {
                ApplyDrop();
                Destroy(gameObject);
                GameRuntimeData.currentEncounterBoss = false;
                PlayerShoot.instance.RestorePlayerSpeed();
            }

            // Called on every dead-state call; BossBase.RecordMission counts the mission only the
            // first time.
            RecordMission();
        }

        protected override void ApplyDrop()
        {
            // Infinite stage mode gives no pickups from this boss.
            if (GameDataMng.UserInfo.StageMode == StageModeType.Infinite) return;

            if (barrierData.hasDrop)
            {
                // 53 (x, z) offsets around the boss: a column at most 9 units wide running from z
                // -4 to z 20, five across from z 0 to z 16.
                Vector2[] positions = new Vector2[]
                {
                    new Vector2(0, -4),

                    new Vector2(-2, -2),
                    new Vector2(0, -2),
                    new Vector2(2, -2),

                    new Vector2(-4, 0),
                    new Vector2(-2, 0),
                    new Vector2(0, 0),
                    new Vector2(2, 0),
                    new Vector2(4, 0),

                    new Vector2(-4, 2),
                    new Vector2(-2, 2),
                    new Vector2(0, 2),
                    new Vector2(2, 2),
                    new Vector2(4, 2),

                    new Vector2(-4, 4),
                    new Vector2(-2, 4),
                    new Vector2(0, 4),
                    new Vector2(2, 4),
                    new Vector2(4, 4),

                    new Vector2(-4, 6),
                    new Vector2(-2, 6),
                    new Vector2(0, 6),
                    new Vector2(2, 6),
                    new Vector2(4, 6),

                    new Vector2(-4, 8),
                    new Vector2(-2, 8),
                    new Vector2(0, 8),
                    new Vector2(2, 8),
                    new Vector2(4, 8),

                    new Vector2(-4, 10),
                    new Vector2(-2, 10),
                    new Vector2(0, 10),
                    new Vector2(2, 10),
                    new Vector2(4, 10),

                    new Vector2(-4, 12),
                    new Vector2(-2, 12),
                    new Vector2(0, 12),
                    new Vector2(2, 12),
                    new Vector2(4, 12),

                    new Vector2(-4, 14),
                    new Vector2(-2, 14),
                    new Vector2(0, 14),
                    new Vector2(2, 14),
                    new Vector2(4, 14),

                    new Vector2(-4, 16),
                    new Vector2(-2, 16),
                    new Vector2(0, 16),
                    new Vector2(2, 16),
                    new Vector2(4, 16),

                    new Vector2(-2, 18),
                    new Vector2(0, 18),
                    new Vector2(2, 18),

                    new Vector2(0, 20),
                };

                // The pickup type is chosen by index against fractions of 53: i = 0 is the magnet,
                // 1–26 emerald (i < 26.5), 27–42 sapphire (i < 42.4), 43–47 topaz (i < 47.7) and
                // 48–52 ruby.
                for (int i = 0; i < positions.Length; i++)
                {
                    DropData dd;
                    if (i < 1)
                    {
                        dd = Database.instance.dropDB.getDropData("DP_SK_Magnet");
                    }
                    else if (i < (positions.Length * 0.5f))
                    {
                        dd = Database.instance.dropDB.getDropData("DP_Emerald");
                    }
                    else if (i < (positions.Length * 0.8f))
                    {
                        dd = Database.instance.dropDB.getDropData("DP_Sapphire");
                    }
                    else if (i < (positions.Length * 0.9f))
                    {
                        dd = Database.instance.dropDB.getDropData("DP_Topaz");
                    }
                    else
                    {
                        dd = Database.instance.dropDB.getDropData("DP_Ruby");
                    }

                    // Drop keys with no record are skipped, which leaves that offset empty.
                    if (dd != null)
                    {
                        GameObject prefab = Resources.Load<GameObject>(dd.prefab);
                        // Offset x is added to world x and offset y to world z, and every pickup
                        // sits 1 unit above the boss.
                        Vector3 pos = new Vector3(_transform.position.x + positions[i].x, _transform.position.y + 1, _transform.position.z + positions[i].y);
                        GameObject drop = (GameObject)GameObject.Instantiate(prefab, pos, Quaternion.identity);
                        if (drop != null)
                        {
                            // Reparenting to the boss's parent keeps the pickups alive when the
                            // boss object is destroyed right afterward.
                            drop.transform.parent = _transform.parent;
                            Drop d = drop.GetComponent<Drop>();
                            // The pickup receives the same record that its prefab was loaded from.
                            d.dropData = dd;
                        }
                    }
                }
            }
        }
    }
}
