/*
 * Pairs a weapon ID with the player's level for it and derives the weapon's stats. The upgrade
 * config and base data are looked up lazily and cached. Stats rise linearly from the config's base
 * level to its max level: damage 10, damageMax 30, base level 1 and max level 5 give a step of 5,
 * so level 3 deals 20. Without an upgrade config, base and max level are both 0.
 */
using LitJson;

public class WeaponInfo
{
    public int ID;
    private int mLevel;
    private WeaponUpgradeConfig mUpgradeConfig;
    private WeaponData mBaseData;
    /// <summary>
    /// Cached stage for Level + 1; the Level setter clears it.
    /// </summary>
    private WeaponUpgradeStage mNextStage;

    public WeaponInfo()
    {
    }

    public int Level
    {
        get { return mLevel; }
        set
        {
            mNextStage = null;
            mLevel = value;
        }
    }

    public static WeaponInfo Create(int id)
    {
        var w = new WeaponInfo
        {
            ID = id
        };
        // Starts at the config's base level, or at 0 without a config.
        w.mLevel = w.GetBaseLevel();
        return w;
    }

    /// <summary>
    /// The per-level step: the gap between the base and max stat, spread over the levels from base
    /// to max.
    /// </summary>
    private float damageGroth
    {
        get { return (GetBaseData().damageMax - GetBaseData().damage)/(GetMaxLevel() - GetBaseLevel()); }
    }

    private float rateGroth
    {
        get { return (GetBaseData().frequencyMax - GetBaseData().frequency)/(GetMaxLevel() - GetBaseLevel()); }
    }

    private float volumeGroth
    {
        get { return (GetBaseData().ammoMax - GetBaseData().ammo)/(GetMaxLevel() - GetBaseLevel()); }
    }

    private WeaponUpgradeConfig GetUpgradeConfig()
    {
        // A missing ID leaves the cache null, so the lookup repeats on each call.
        if (mUpgradeConfig == null)
        {
            GameDataMng.GameInfo.WeaponUpgradeConfigs.TryGetValue(ID, out mUpgradeConfig);
        }
        return mUpgradeConfig;
    }

    public WeaponData GetBaseData()
    {
        if (mBaseData == null)
        {
            // Scans the weapon table linearly and caches the first matching entry; no match
            // returns null.
            for (int j = 0; j < Database.instance.weaponDB.weaponData.Count; j++)
            {
                if (Database.instance.weaponDB.weaponData[j].id == ID)
                {
                    mBaseData = Database.instance.weaponDB.weaponData[j];
                    break;
                }
            }
        }
        return mBaseData;
    }

    /// <summary>
    /// Gets the price of the next level; without a config it returns false, with item -1 and price
    /// 0.
    /// </summary>
    public bool GetUpgradePrice(out int item, out int price)
    {
        if (GetUpgradeConfig() != null)
        {
            return GetUpgradeConfig().GetPrice(Level + 1, out item, out price);
        }
        item = -1;
        price = 0;
        return false;
    }

    public WeaponUpgradeStage GetNextStage()
    {
        // Unlike the readers below, it uses the config without a null check, so a weapon with no
        // config throws here.
        return mNextStage ?? (mNextStage = GetUpgradeConfig().GetCurStage(Level + 1));
    }

    public int GetBaseLevel()
    {
        if (GetUpgradeConfig() != null)
        {
            return GetUpgradeConfig().BaseLevel;
        }
        return 0;
    }

    public int GetMaxLevel()
    {
        if (GetUpgradeConfig() != null)
        {
            return GetUpgradeConfig().MaxLevel;
        }
        return 0;
    }

    public bool IsMaxLevel()
    {
        // Without a config the max is 0, so any level of 0 or more counts as maxed.
        return Level >= GetMaxLevel();
    }

    public int GetCostMax()
    {
        if (GetUpgradeConfig() != null)
        {
            return GetUpgradeConfig().MaxCost;
        }
        return 0;
    }

    public float GetDamage()
    {
        return GetDamage(Level);
    }

    public float GetVolume()
    {
        return GetVolume(Level);
    }

    public float GetRate()
    {
        return GetRate(Level);
    }

    public float GetDamage(int level)
    {
        // At or below the base level the base stat applies, so no growth is added.
        if (level <= GetBaseLevel())
        {
            return GetBaseData().damage;
        }
        return GetBaseData().damage + damageGroth*(level - GetBaseLevel());
    }

    public float GetVolume(int level)
    {
        if (level <= GetBaseLevel())
        {
            return GetBaseData().ammo;
        }
        return GetBaseData().ammo + volumeGroth*(level - GetBaseLevel());
    }

    public float GetRate(int level)
    {
        if (level <= GetBaseLevel())
        {
            return GetBaseData().frequency;
        }
        return GetBaseData().frequency + rateGroth*(level - GetBaseLevel());
    }

    public float GetMaxDamage()
    {
        return GetBaseData().damageMax;
    }

    public float GetMaxVolume()
    {
        return GetBaseData().ammoMax;
    }

    public float GetMaxAmmo()
    {
        return GetBaseData().ammoMax;
    }

    public float GetmaxRate()
    {
        return GetBaseData().frequencyMax;
    }

    public string GetImage()
    {
        return GetBaseData().picture;
    }

    public int GetBuyItem()
    {
        return GetBaseData().itemId;
    }

    /// <summary>
    /// A positive discount for the action type replaces the base price.
    /// </summary>
    public int GetBuyPrice(int actionType)
    {
        return isDiscount(actionType) ? GetActionPrice(actionType) : GetBaseData().price;
    }

    public void AddOneLevel()
    {
        Level++;
    }

    public void ToMaxLevel()
    {
        Level = GetMaxLevel();
    }

    public string GetPrefab()
    {
        return GetBaseData().prefab;
    }

    public int GetActionPrice(int actionType)
    {
        var action = 0;
        // Only types 1 to 4 have a discount field; any other type gives 0, which isDiscount reads
        // as no discount.
        switch (actionType)
        {
            case 1:
                action = GetBaseData().discount1;
                break;
            case 2:
                action = GetBaseData().discount2;
                break;
            case 3:
                action = GetBaseData().discount3;
                break;
            case 4:
                action = GetBaseData().discount4;
                break;
        }
        return action;
    }

    public bool isDiscount(int actionType)
    {
        return (GetActionPrice(actionType) > 0) ? true : false;
    }

    public bool Islocked()
    {
        // Checks the global profile's weapons, not a field of this object.
        return !(GameDataMng.UserInfo.userWeapons.ContainsKey(ID));
    }
}
