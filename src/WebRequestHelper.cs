using System;
using LitJson;

/// <summary>
/// One call per game server action. Each queues a request with the action's arguments and returns
/// it; callback gets the server's JSON answer on the main thread (see WebRequestManager).
/// Where an action costs diamonds the price goes with it, and the answer carries the account's new
/// total (taken over by WebMessageDisposer) or error 100.
/// </summary>
public static class WebRequestHelper
{
	/// <summary>
	/// Log-in: uploads the whole local save (UserInfo JSON); the answer gives ID and sid.
	/// </summary>
	public static WebRequest SignIn(string userInfo, Action<JsonData> callback)
	{
		JsonData args = NewArgs();
		args["userInfo"] = JsonMapper.ToObject(userInfo);
		return Send("SignIn", args, callback);
	}

	/// <summary>
	/// Daily sign-in; error 103 when already signed in today.
	/// </summary>
	public static WebRequest Register(Action<JsonData> callback)
	{
		return Send("Register", NewArgs(), callback);
	}

	/// <summary>
	/// Ranks around the score; the answer's "list" maps rank to RankInfo.
	/// </summary>
	public static WebRequest GetRanks(int score, Action<JsonData> callback)
	{
		JsonData args = NewArgs();
		args["score"] = score;
		return Send("GetRanks", args, callback);
	}

	public static WebRequest RoleBuy(int roleId, int diamond, Action<JsonData> callback)
	{
		JsonData args = NewArgs();
		args["roleId"] = roleId;
		args["price"] = diamond;
		return Send("RoleBuy", args, callback);
	}

	/// <summary>
	/// One level up for diamonds; the level and prices the client has go with it.
	/// </summary>
	public static WebRequest RoleUpgrade(int roleId, int level, int price, int upgradeItem, int upgradePrice, Action<JsonData> callback)
	{
		JsonData args = NewArgs();
		args["roleId"] = roleId;
		args["level"] = level;
		args["price"] = price;
		args["upgradeItem"] = upgradeItem;
		args["upgradePrice"] = upgradePrice;
		return Send("RoleUpgrade", args, callback);
	}

	public static WebRequest RoleUpgradeToMax(int roleId, int cost, Action<JsonData> callback)
	{
		JsonData args = NewArgs();
		args["roleId"] = roleId;
		args["cost"] = cost;
		return Send("RoleUpgradeToMax", args, callback);
	}

	public static WebRequest WeaponBuy(int weaponId, int price, Action<JsonData> callback)
	{
		JsonData args = NewArgs();
		args["weaponId"] = weaponId;
		args["price"] = price;
		return Send("WeaponBuy", args, callback);
	}

	public static WebRequest WeaponUpgrade(int weaponId, int level, int cost, Action<JsonData> callback)
	{
		JsonData args = NewArgs();
		args["weaponId"] = weaponId;
		args["level"] = level;
		args["cost"] = cost;
		return Send("WeaponUpgrade", args, callback);
	}

	public static WebRequest WeaponUpgradeToMax(int weaponId, int cost, Action<JsonData> callback)
	{
		JsonData args = NewArgs();
		args["weaponId"] = weaponId;
		args["cost"] = cost;
		return Send("WeaponUpgradeToMax", args, callback);
	}

	/// <summary>
	/// Energy for diamonds; the price is the charge row's. The caller takes the diamonds off itself.
	/// </summary>
	public static WebRequest BuyEnergy(int chargeId, Action<JsonData> callback)
	{
		ChargeConfig config;
		JsonData args = NewArgs();
		args["chargeId"] = chargeId;
		args["price"] = GameDataMng.GameInfo != null && GameDataMng.GameInfo.ChargeConfig.TryGetValue(chargeId, out config) && config != null ? config.PriceNum : 0;
		return Send("BuyEnergy", args, callback);
	}

	public static WebRequest BuyGold(int chargeId, int price, int gold, Action<JsonData> callback)
	{
		JsonData args = NewArgs();
		args["chargeId"] = chargeId;
		args["price"] = price;
		args["gold"] = gold;
		return Send("BuyGold", args, callback);
	}

	/// <summary>
	/// The answer carries "LastTime", the time the reward was taken, also with WebError.RewardGot.
	/// </summary>
	public static WebRequest GetMissionReward(int missionId, Action<JsonData> callback)
	{
		JsonData args = NewArgs();
		args["missionId"] = missionId;
		return Send("GetMissionReward", args, callback);
	}

	/// <summary>
	/// A payment order; the answer carries "orderid" and "tradetime".
	/// </summary>
	public static WebRequest RequestOrder(PEnum product, string platform, Action<JsonData> callback)
	{
		JsonData args = NewArgs();
		args["product"] = (int)product;
		args["platform"] = platform;
		return Send("RequestOrder", args, callback);
	}

	/// <summary>
	/// Whether the order is paid; the answer carries "orderId".
	/// </summary>
	public static WebRequest ConfirmOrder(string orderId, string platform, Action<JsonData> callback)
	{
		JsonData args = NewArgs();
		args["orderId"] = orderId;
		args["platform"] = platform;
		return Send("ConfirmOrder", args, callback);
	}

	/// <summary>
	/// A draw of cnt cards (3: open all, paid in diamonds by the caller).
	/// </summary>
	public static WebRequest Draw(int cnt, int diamond, Action<JsonData> callback)
	{
		JsonData args = NewArgs();
		args["cnt"] = cnt;
		args["diamond"] = diamond;
		return Send("Draw", args, callback);
	}

	/// <summary>
	/// A revive in battle; its price is the battle's next revive price.
	/// </summary>
	public static WebRequest Relive(int already, Action<JsonData> callback)
	{
		JsonData args = NewArgs();
		args["already"] = already;
		args["price"] = GameDataMng.BattleInfo != null ? GameDataMng.BattleInfo.GetRevivePrice() : 0;
		return Send("Relive", args, callback);
	}

	/// <summary>
	/// First-clear reward of a stage.
	/// </summary>
	public static WebRequest StageReward(int stageId, Action<JsonData> callback)
	{
		JsonData args = NewArgs();
		args["stageId"] = stageId;
		return Send("StageReward", args, callback);
	}

	private static JsonData NewArgs()
	{
		JsonData args = new JsonData();
		args.SetJsonType(JsonType.Object);
		return args;
	}

	private static WebRequest Send(string action, JsonData args, Action<JsonData> callback)
	{
		WebRequest request = new WebRequest(action, args, callback);
		WebRequestManager.getInstance().Send(request);
		return request;
	}
}
