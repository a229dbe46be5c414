using UnityEngine;

/// <summary>
/// One playable role of the account (UserInfo.userRoles), saved with LitJson: the public fields
/// ID, Level, IsLock, UpgradeItem and UpgradePrice. Stats and prices come from the Player row
/// (PlayerData) and the RoleUpgrade group (RoleUpgradeConfig) of the role. Level 1 gives the base
/// stats and each level above adds the growth, e.g. BaseHP 100 and GrowthHP 10 give 120 hp at
/// level 3.
/// </summary>
public class RoleInfo
{
	public int ID;

	/// <summary>
	/// 0 while the role is locked, 1 once bought.
	/// </summary>
	public int Level;

	/// <summary>
	/// 1 locked, 0 unlocked (UserInfo sets it from PlayerData.locked).
	/// </summary>
	public int IsLock;

	/// <summary>
	/// Item paid for the next level (1 gold, 2 diamond) and how many of it.
	/// </summary>
	public int UpgradeItem;

	public int UpgradePrice;

	private PlayerData mBaseData;

	private RoleUpgradeConfig mUpgradeConfig;

	public RoleInfo()
	{
	}

	public PlayerData baseData()
	{
		if (mBaseData == null)
		{
			Database.instance.playerDB.shootData.TryGetValue(ID, out mBaseData);
		}
		return mBaseData;
	}

	public RoleUpgradeConfig GetUpgradeConfig()
	{
		if (mUpgradeConfig == null)
		{
			GameDataMng.GameInfo.RoleUpgradeConfigs.TryGetValue(ID, out mUpgradeConfig);
		}
		return mUpgradeConfig;
	}

	public bool IsUnLock()
	{
		return IsLock == 0;
	}

	public void UnLock()
	{
		IsLock = 0;
	}

	public void Lock()
	{
		IsLock = 1;
	}

	public int GetMaxLevel()
	{
		return GetUpgradeConfig().MaxLevel;
	}

	public bool IsMaxLevel()
	{
		return Level >= GetMaxLevel();
	}

	/// <summary>
	/// Diamonds to go straight to the max level.
	/// </summary>
	public int GetMaxCost()
	{
		return GetUpgradeConfig().CostMax;
	}

	/// <summary>
	/// Unlock price in diamonds; 0 means the role is sold for gold.
	/// </summary>
	public int GetPriceDiamond()
	{
		return baseData().priceDiamond;
	}

	public int GetPriceGold()
	{
		return baseData().priceCoin;
	}

	/// <summary>
	/// Price of the next level: the item and amount kept in UpgradeItem / UpgradePrice.
	/// </summary>
	public void GetUpgradePrice(out int itemId, out int amount)
	{
		itemId = UpgradeItem;
		amount = UpgradePrice;
	}

	/// <summary>
	/// Goes up one level and works out the price of the next one from the stage of the new level:
	/// a fixed stage sets FixedID x FixedNum; otherwise the price grows by AddedNum each level, and
	/// starts again from AddedNum when the stage pays in another item. E.g. base 200 gold and a
	/// stage (Level 1, gold, +50) give 250 after level 2, 300 after level 3.
	/// </summary>
	public void AddOneLevel()
	{
		Level++;
		RoleUpgradeStage stage = GetUpgradeConfig().GetUpgradeStage(Level);
		if (stage == null)
		{
			return;
		}
		if (stage.IsFixed())
		{
			UpgradeItem = stage.FixedID;
			UpgradePrice = stage.FixedNum;
		}
		else if (UpgradeItem != stage.AddedID)
		{
			UpgradeItem = stage.AddedID;
			UpgradePrice = stage.AddedNum;
		}
		else
		{
			UpgradePrice += stage.AddedNum;
		}
	}

	// Stats grow from level 1; a locked role (level 0) shows its level-1 values.
	private int GrowthLevels(int level)
	{
		return Mathf.Max(level, 1) - 1;
	}

	public int GetHp()
	{
		RoleUpgradeConfig config = GetUpgradeConfig();
		return config.BaseHP + config.GrowthHP * GrowthLevels(Level);
	}

	public int GetHpMax()
	{
		RoleUpgradeConfig config = GetUpgradeConfig();
		return config.BaseHP + config.GrowthHP * GrowthLevels(config.MaxLevel);
	}

	public int GetArmor()
	{
		RoleUpgradeConfig config = GetUpgradeConfig();
		return config.BaseArmor + config.GrowthArmor * GrowthLevels(Level);
	}

	public int GetArmorMax()
	{
		RoleUpgradeConfig config = GetUpgradeConfig();
		return config.BaseArmor + config.GrowthArmor * GrowthLevels(config.MaxLevel);
	}

	/// <summary>
	/// Score bonus in percent (ShootManager: 1 + GetScoreAdd() / 100).
	/// </summary>
	public float GetScoreAdd()
	{
		RoleUpgradeConfig config = GetUpgradeConfig();
		return config.BaseScoreAdd + config.GrowthScoreAdd * GrowthLevels(Level);
	}

	public float GetScoreAddMax()
	{
		RoleUpgradeConfig config = GetUpgradeConfig();
		return config.BaseScoreAdd + config.GrowthScoreAdd * GrowthLevels(config.MaxLevel);
	}

	/// <summary>
	/// Exp bonus in percent.
	/// </summary>
	public float GetExpAdd()
	{
		RoleUpgradeConfig config = GetUpgradeConfig();
		return config.BaseExpAdd + config.GrowthExpAdd * GrowthLevels(Level);
	}

	public float GetExpAddMax()
	{
		RoleUpgradeConfig config = GetUpgradeConfig();
		return config.BaseExpAdd + config.GrowthExpAdd * GrowthLevels(config.MaxLevel);
	}

	/// <summary>
	/// Player.name: the prefix of the role's sprites (GSPanelMain shows name + "bg").
	/// </summary>
	public string GetName()
	{
		return baseData().name;
	}

	/// <summary>
	/// Player.nameUI: the name shown to the player.
	/// </summary>
	public string GetNameUI()
	{
		return baseData().nameUI;
	}

	/// <summary>
	/// Player.prefabUI: Resources path of the menu model.
	/// </summary>
	public string GetUIName()
	{
		return baseData().prefabUI;
	}
}
