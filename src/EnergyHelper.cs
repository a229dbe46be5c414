using UnityEngine;

/// <summary>
/// Energy (体力) of the account, a private part of UserInfo saved through its Energy and
/// LastEnergyTime properties. Below maxEnergy one point comes back every recoverTime seconds,
/// counted from LastTime; bought energy may go above maxEnergy, and then nothing comes back until
/// it falls below again. E.g. 7 energy with LastTime 800 s ago gives 9 and LastTime 80 s ago.
/// </summary>
public class EnergyHelper
{
	//自动恢复的上限
	const int maxEnergy = 10;
	//每点体力的恢复时间（秒）
	const int recoverTime = 360;

	private int energy = maxEnergy;

	private int lastTime = 0;

	public EnergyHelper()
	{
	}

	public int Energy
	{
		get
		{
			Recover();
			return energy;
		}
		set
		{
			energy = value;
		}
	}

	/// <summary>
	/// Start (seconds) of the point now refilling.
	/// </summary>
	public int LastTime
	{
		get
		{
			return lastTime;
		}
		set
		{
			lastTime = value;
		}
	}

	private void Recover()
	{
		if (energy >= maxEnergy)
		{
			return;
		}
		int now = Utility.GetCurrent();
		int points = (now - lastTime) / recoverTime;
		if (points > 0)
		{
			energy = Mathf.Min(maxEnergy, energy + points);
			lastTime += points * recoverTime;
		}
	}

	public int AddEnergy(int cnt)
	{
		energy = Energy + cnt;
		return energy;
	}

	/// <summary>
	/// Spends cnt points, never below 0; falling below maxEnergy starts the refill clock.
	/// </summary>
	public int UseEnergy(int cnt)
	{
		int current = Energy;
		if (current >= maxEnergy)
		{
			lastTime = Utility.GetCurrent();
		}
		energy = Mathf.Max(0, current - cnt);
		return energy;
	}

	/// <summary>
	/// Seconds until the next point comes back; 0 when energy is at or above maxEnergy.
	/// </summary>
	public int GetLastCD()
	{
		if (Energy >= maxEnergy)
		{
			return 0;
		}
		return Mathf.Max(0, recoverTime - (Utility.GetCurrent() - lastTime));
	}
}
