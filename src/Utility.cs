using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using LitJson;
using Random = UnityEngine.Random;

/// <summary>
/// Helpers: time as int seconds since 1970 (UTC) and its local day and week, account save paths,
/// random nicknames, draws from the DrawConfig pools, JSON conversion. The server-reply helpers
/// are in the other part of this class.
/// </summary>
public static partial class Utility
{
	//账号存档目录，在 UserSaveData 下
	const string accountFolder = "Accounts/";
	const int daySeconds = 24 * 60 * 60;

	static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Now, in seconds since 1970-01-01 UTC.
	/// </summary>
	public static int GetCurrent()
	{
		return ToTime(DateTime.UtcNow);
	}

	private static int ToTime(DateTime date)
	{
		return (int)(date.ToUniversalTime() - epoch).TotalSeconds;
	}

	private static DateTime ToLocal(int time)
	{
		return epoch.AddSeconds(time).ToLocalTime();
	}

	/// <summary>
	/// True when the time falls on today's local date (0, never, is not today).
	/// </summary>
	public static bool IsToday(int time)
	{
		return ToLocal(time).Date == DateTime.Now.Date;
	}

	/// <summary>
	/// Last second (23:59:59 local) of the day of that time.
	/// </summary>
	public static int TodayEndTime(int time)
	{
		DateTime nextDay = DateTime.SpecifyKind(ToLocal(time).Date.AddDays(1), DateTimeKind.Local);
		return ToTime(nextDay) - 1;
	}

	/// <summary>
	/// Day of the week of that time, 1 Monday .. 7 Sunday.
	/// </summary>
	public static int GetDayOfWeek(int time)
	{
		DayOfWeek day = ToLocal(time).DayOfWeek;
		return day == DayOfWeek.Sunday ? 7 : (int)day;
	}

	/// <summary>
	/// Last second of the week (Monday..Sunday) of that time.
	/// </summary>
	public static int WeekEndTime(int time)
	{
		DateTime nextMonday = DateTime.SpecifyKind(ToLocal(time).Date.AddDays(8 - GetDayOfWeek(time)), DateTimeKind.Local);
		return ToTime(nextMonday) - 1;
	}

	/// <summary>
	/// Whole days, rounded up, until the account's discount event ends (UserInfo.actionEndTime);
	/// 0 once it has ended.
	/// </summary>
	public static int RemaindTime()
	{
		int left = GameDataMng.UserInfo.actionEndTime - GetCurrent();
		if (left <= 0)
		{
			return 0;
		}
		return (left + daySeconds - 1) / daySeconds;
	}

	/// <summary>
	/// Seconds as a clock text, e.g. 95 gives "01:35".
	/// </summary>
	public static string ChangeTimeForm(int seconds)
	{
		return TimeHelper.Format(seconds);
	}

	/// <summary>
	/// Save name of an account under UserSaveData: "Accounts/" + account. The file name is the
	/// account itself, which LoginHistory matches; "" gives the accounts folder.
	/// </summary>
	public static string GetAccountPath(string account)
	{
		return accountFolder + account;
	}

	/// <summary>
	/// A nickname from documents/nicknames: each row is one part of a name (e.g. family name, then
	/// given-name parts); a random non-empty cell is taken from every row and the parts joined in
	/// row order.
	/// </summary>
	public static string GetRandomName(List<List<string>> nameParts)
	{
		StringBuilder name = new StringBuilder();
		if (nameParts == null)
		{
			return string.Empty;
		}
		List<string> cells = new List<string>();
		foreach (List<string> part in nameParts)
		{
			cells.Clear();
			foreach (string cell in part)
			{
				if (cell.Trim().Length > 0)
				{
					cells.Add(cell.Trim());
				}
			}
			if (cells.Count > 0)
			{
				name.Append(cells[Random.Range(0, cells.Count)]);
			}
		}
		return name.ToString();
	}

	/// <summary>
	/// One draw from the DrawConfig pool: sets itemId and returns the count. An entry is picked
	/// with a chance of weight / TotalWeight. An unknown pool gives item 0 and count 0.
	/// </summary>
	public static int Draw(int config, ref int itemId)
	{
		DrawConfig drawConfig;
		if (GameDataMng.GameInfo.DrawConfig.TryGetValue(config, out drawConfig) && drawConfig != null && drawConfig.TotalWeight > 0)
		{
			int roll = Random.Range(0, drawConfig.TotalWeight);
			for (int i = 0; i < drawConfig.ItemIDs.Count; i++)
			{
				if (roll < drawConfig.Weights[i])
				{
					itemId = drawConfig.ItemIDs[i];
					return drawConfig.ItemNums[i];
				}
				roll -= drawConfig.Weights[i];
			}
		}
		itemId = 0;
		return 0;
	}

	/// <summary>
	/// One draw from the pool, as a bag (empty when the pool is unknown).
	/// </summary>
	public static BagReward Draw(int config)
	{
		BagReward reward = new BagReward();
		int itemId = 0;
		int count = Draw(config, ref itemId);
		if (itemId != 0 && count > 0)
		{
			reward.AddItem(itemId, count);
		}
		return reward;
	}

	/// <summary>
	/// JSON as T, e.g. msg["list"] as Dictionary&lt;int, RankInfo&gt;, or a whole save. Done here
	/// rather than by JsonMapper.ToObject, which cannot fill a dictionary whose keys are not strings
	/// (UserInfo's are ints). Objects get their public fields and settable properties of the same
	/// name; other names are skipped.
	/// </summary>
	public static T JsonToObject<T>(JsonData data)
	{
		return (T)JsonToObject(data, typeof(T));
	}

	private static object JsonToObject(JsonData data, Type type)
	{
		if (type == typeof(JsonData))
		{
			return data;
		}
		if (data == null)
		{
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
		Type nullable = Nullable.GetUnderlyingType(type);
		if (nullable != null)
		{
			type = nullable;
		}
		if (data.IsArray)
		{
			Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
			IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
			for (int i = 0; i < data.Count; i++)
			{
				list.Add(JsonToObject(data[i], element));
			}
			if (type.IsArray)
			{
				Array array = Array.CreateInstance(element, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			return type.IsInstanceOfType(list) ? list : Activator.CreateInstance(type, list);
		}
		if (data.IsObject)
		{
			object instance = Activator.CreateInstance(type, true);
			IDictionary dictionary = instance as IDictionary;
			if (dictionary != null)
			{
				Type[] args = type.GetGenericArguments();
				foreach (string key in data.Keys)
				{
					dictionary[ChangeType(key, args[0])] = JsonToObject(data[key], args[1]);
				}
				return instance;
			}
			foreach (string key in data.Keys)
			{
				FieldInfo field = type.GetField(key, BindingFlags.Public | BindingFlags.Instance);
				if (field != null && !field.IsInitOnly)
				{
					field.SetValue(instance, JsonToObject(data[key], field.FieldType));
					continue;
				}
				PropertyInfo property = type.GetProperty(key, BindingFlags.Public | BindingFlags.Instance);
				if (property != null && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0)
				{
					property.SetValue(instance, JsonToObject(data[key], property.PropertyType), null);
				}
			}
			return instance;
		}
		object value;
		if (data.IsString)
		{
			value = (string)data;
		}
		else if (data.IsBoolean)
		{
			value = (bool)data;
		}
		else if (data.IsInt)
		{
			value = (int)data;
		}
		else if (data.IsLong)
		{
			value = (long)data;
		}
		else
		{
			value = (double)data;
		}
		return ChangeType(value, type);
	}

	private static object ChangeType(object value, Type type)
	{
		if (type == typeof(object) || type.IsInstanceOfType(value))
		{
			return value;
		}
		if (type.IsEnum)
		{
			string name = value as string;
			return name != null ? Enum.Parse(type, name) : Enum.ToObject(type, Convert.ToInt64(value));
		}
		return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// True while an account is logged in: the account data that pause and quit save.
	/// </summary>
	public static bool IsInGame()
	{
		return GameDataMng.UserInfo != null && !string.IsNullOrEmpty(GameDataMng.UserInfo.Account);
	}
}
