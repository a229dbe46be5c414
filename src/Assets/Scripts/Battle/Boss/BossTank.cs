/*
 * Ends a boss with a short staged blow-up. On the first dead-state call it starts three delayed
 * explosions around the body, plus a timer coroutine. After one second the timer spawns pickups,
 * destroys the boss, clears the encounter flag and tells the player object the encounter is over;
 * later calls return at once. Pickups use the same 53-slot formation and index-based type split as
 * the helicopter boss, and none spawn in Infinite stage mode.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;


namespace Assets.Scripts.Battle.Boss
{
    class BossTank : BossBase
    {
        /// <summary>
        /// Guards CustomDead so that the explosions, the timer and the mission record start only
        /// once.
        /// </summary>
        private bool bDefeated = false;

        protected override void CustomDead()
        {
            if (bDefeated)
            {
                return;
            }

            // Set before the coroutines start, so calls in later frames cannot stack more of them.
            bDefeated = true;
            // Three blasts at ground level (y = 0), offset from the boss on x and z: (+1.2, +1.45)
            // at 0 s, (+1.1, -3.3) at 0.1 s and (-1.6, 0) at 0.2 s. The positions are fixed now,
            // not when each blast fires.
            StartCoroutine(Explode(0.0f, new Vector3(_transform.position.x + 1.2f, 0.0f,
                                                           _transform.position.z + 1.45f)));
            StartCoroutine(Explode(0.2f, new Vector3(_transform.position.x - 1.6f, 0.0f,
                                                           _transform.position.z)));
            StartCoroutine(Explode(0.1f, new Vector3(_transform.position.x + 1.1f, 0.0f,
                                                           _transform.position.z - 3.3f)));
            // Coroutines stop when their GameObject is destroyed, so every blast (the latest at
            // 0.2 s) runs before the destroy at 1.0 s.
            StartCoroutine(DestroyObj(1.0f));

            RecordMission();
        }

        IEnumerator Explode(float delay, Vector3 pos)
        {
            // Waits in scaled game time, so a change to Time.timeScale stretches or shortens the
            // delay.
            yield return new WaitForSeconds(delay);

            MusicCommon.CreateNewMusic("BomMan_explode");

            Spawner.Spawn(crashExplode, pos, Quaternion.identity);
        }

        /// <summary>
        /// Finishes the death after the given delay: pickups, destroy, encounter flag reset, then a
        /// message to the player object.
        /// </summary>
        IEnumerator DestroyObj(float delay)
        {
            yield return new WaitForSeconds(delay);
            // Pickups spawn first, while the boss transform still gives their positions.
            ApplyDrop();
            Destroy(gameObject);
            GameRuntimeData.currentEncounterBoss = false;
            // With DontRequireReceiver, nothing is logged if no component on the player handles
            // this message.
            ShootManager.instance.playerGameObject.SendMessage("OnHelicopterDisable", SendMessageOptions.DontRequireReceiver);
        }

        protected override void ApplyDrop()
        {
            // Infinite stage mode gives no pickups from this boss.
            if (GameDataMng.UserInfo.StageMode == StageModeType.Infinite) return;

            if (barrierData.hasDrop)
            {
                // 53 offsets in a column at most 9 units wide and from z -4 to z 20, each added to
                // the boss position on x and z.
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

                // i = 0 gives the magnet; of the 53 slots, 1–26 are emerald (i < 26.5), 27–42
                // sapphire (i < 42.4), 43–47 topaz (i < 47.7) and 48–52 ruby.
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
                        // Each pickup sits 1 unit above the boss, with the offset's y applied to
                        // world z.
                        Vector3 pos = new Vector3(_transform.position.x + positions[i].x, _transform.position.y + 1, _transform.position.z + positions[i].y);
                        GameObject drop = (GameObject)GameObject.Instantiate(prefab, pos, Quaternion.identity);
                        if (drop != null)
                        {
                            // Reparenting keeps the pickups alive when the boss object is
                            // destroyed right afterward.
                            drop.transform.parent = _transform.parent;
                            Drop d = drop.GetComponent<Drop>();
                            d.dropData = dd;
                        }
                    }
                }
            }
        }
    }
}
