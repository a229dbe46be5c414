/*
 * Groups a boss's ports of one type and fires them together, choosing which of five lane positions
 * each port aims its bullets at. AddPort keeps only ports whose type matches the factory's. Fire
 * picks the firing pattern by that type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Battle.Port
{
    class PortFactory
    {
        readonly float[] xs = new float[] { -3.7f, -1.75f, 0, 1.75f, 3.7f };//hole positions
        readonly List<ShootPort> ports = new List<ShootPort>();
        private int portType;
        private BossBase boss;
        /// <summary>
        /// Pool of unused lane indices for type 3 volleys, refilled at the start of each volley.
        /// </summary>
        List<int> viTempList = new List<int>();
        public PortFactory(BossBase boss, int portType)
        {
            this.boss = boss;
            this.portType = portType;
        }

        public int GetPortType()
        {
            return portType;
        }
        public void AddPort(ShootPort port)
        {
            if (portType != port.GetPortType())
            {
                Debug.LogWarning("Port type is not match");
                return;
            }
            ports.Add(port);
        }
        public void Fire()
        {
            switch (portType)
            {
                case 1:
                case 5:
                case 6:
                    foreach (var port in ports)
                    {
                        // Aims 0.6 units above the player. ShootPort.Fire records this rotation as
                        // the direction its bullets will take.
                        port.transform.LookAt(ShootManager.instance.playerTransform.position + new Vector3(0, 0.6f, 0));
                        if (boss.IsAttackLoop())
                        {
                            // In an attack loop, the boss is told how many seconds this port will
                            // fire.
                            boss.OnAttack(port.Fire(null));
                        }
                        else
                            port.Fire(null);
                    }
                    break;
                case 2:
                case 4:
                    foreach (var port in ports)
                    {
                        // Each port gets its own random lane set and a delay of 2.
                        port.Fire(GetBoomSlot(boss.isAngry), 2);
                    }
                    break;
                case 3:
                    viTempList.Clear();
                    for (int i = 0; i < xs.Length; i++)
                    {
                        viTempList.Add(i);
                    }
                    foreach (var port in ports)
                        port.Fire(new List<float>() { GetVirticalTarget() }, xs.Length - viTempList.Count - 1);
                    break;
                default:
                    Debug.LogError("Cannot find port by type: " + portType);
                    break;
            }
        }
        private List<float> GetBoomSlot(bool selectTotal)
        {
            //get position
            List<float> tempList = new List<float>();
            // Integer Random.Range excludes the upper bound, so the start lane is one of the first
            // four.
            int startIndex = Random.Range(0, xs.Length-1);

            int count = 0;
            for (int i = 0; i < xs.Length; i++)
            {
                int index = (startIndex + i) % xs.Length;
                int percent = Random.Range(0, 100);
                // A lane is taken when the roll of 0–99 exceeds choosePercent. Example: with
                // choosePercent 60, rolls of 61–99 succeed, a 39% chance. When the boss is not
                // angry, picking stops at slotMax lanes.
                if (percent > boss.bossInfo.choosePercent)
                {
                    tempList.Add(xs[index]);
                    count++;
                    if (!selectTotal)
                    {
                        if (count == boss.bossInfo.slotMax)
                            break;
                    }
                }
            }
            // If no roll succeeds, the start lane is used, so the list is never empty.
            if (count == 0)
            {
                tempList.Add(xs[startIndex]);
            }
            return tempList;
        }

        private float GetVirticalTarget()
        {
            if (viTempList.Count == 0)
                return 0;
            
            int index = Random.Range(0, viTempList.Count);
            int tempIndex = viTempList[index];
            viTempList.Remove(tempIndex);
            return xs[tempIndex];
        }
    }
}
