using System.IO;
using UnityEngine;
using ProtoBuf;

/// <summary>
/// The user's settings (GameDataMng.UserSetting): stick sensitivity and the music / sound switches.
/// They live in a SettingData map, saved as protobuf bytes to UserSaveData/Setting.bytes. A missing
/// key reads as SettingData's default: 0.6 for the rate, 1 (on) for the switches.
/// </summary>
public class Setting
{
	const string fileName = "Setting.bytes";
	const string keyXRate = "xRate";
	const string keyMusic = "Music";
	const string keyAudio = "Audio";
	//灵敏度下限，摇杆半径为 0.15/rate，不能为 0
	const float minRate = 0.1f;

	private SettingData data = new SettingData();

	/// <summary>
	/// Reads the saved settings; a missing or unreadable file gives the defaults.
	/// </summary>
	public static Setting Load()
	{
		Setting setting = new Setting();
		byte[] bytes = GameSaveLoadMng.loadBytesFromFile(fileName);
		if (bytes != null)
		{
			try
			{
				using (MemoryStream stream = new MemoryStream(bytes))
				{
					setting.data = Serializer.Deserialize<SettingData>(stream) ?? new SettingData();
				}
			}
			catch (System.Exception e)
			{
				Debug.LogWarning(e.Message);
				setting.data = new SettingData();
			}
		}
		return setting;
	}

	public void Save()
	{
		using (MemoryStream stream = new MemoryStream())
		{
			Serializer.Serialize(stream, data);
			GameSaveLoadMng.saveBytesToFile(stream.ToArray(), fileName);
		}
	}

	/// <summary>
	/// Stick sensitivity, the slider value 0..1.
	/// </summary>
	public float xRate
	{
		get { return data.GetSettingFloat(keyXRate); }
		set { data.AddSetting(keyXRate, value.ToString()); }
	}

	public void SetRate(float xRate)
	{
		this.xRate = xRate;
	}

	/// <summary>
	/// Only the x rate is kept: nothing reads a y rate.
	/// </summary>
	public void SetRate(float xRate, float yRate)
	{
		SetRate(xRate);
	}

	/// <summary>
	/// The rate the stick uses: xRate kept within minRate..1, since GSModuleInput divides by it.
	/// </summary>
	public float GetXRateReal()
	{
		return Mathf.Clamp(xRate, minRate, 1f);
	}

	/// <summary>
	/// 1 while music is on, 0 while off; it scales the music source's volume.
	/// </summary>
	public float MusicVolume
	{
		get { return data.GetSettingInt(keyMusic); }
	}

	/// <summary>
	/// 1 while sound effects are on, 0 while off.
	/// </summary>
	public float AudioVolume
	{
		get { return data.GetSettingInt(keyAudio); }
	}

	/// <summary>
	/// Callers pass 1 (on) or 0 (off); any volume above 0 counts as on.
	/// </summary>
	public void SetMusic(float volume)
	{
		data.AddSetting(keyMusic, volume > 0f ? "1" : "0");
	}

	public void SetAudio(float volume)
	{
		data.AddSetting(keyAudio, volume > 0f ? "1" : "0");
	}

	public bool IsMusicEnable()
	{
		return MusicVolume > 0f;
	}

	public bool IsAudioEnable()
	{
		return AudioVolume > 0f;
	}
}
