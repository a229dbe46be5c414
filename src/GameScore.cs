/*
 * Holds the running state of one play session, such as mileage, health, armor, kills, stars,
 * score, lane, bonus multipliers and elapsed time, in fields of the component that last ran Awake.
 * Static properties read and write that instance. Every accessor dereferences the stored instance,
 * so none may be used before Awake has run. experience, totalScore and totalGolden are recomputed
 * on each read from the stored fields. Setting GameTime also compares the new time with the
 * mission time limit and can report mission failure.
 */
using UnityEngine;

[AddComponentMenu("Manager/Game Score")]
public class GameScore : MonoBehaviour
{
    public enum PlayerLane { Left, Mid, Right }

    //单例模式
    static GameScore instance;

    /// <summary>
    /// 里程数
    /// </summary>
    float d_mileage;
    public static float mileage
    {
        get { return instance.d_mileage; }
        set { instance.d_mileage = value; }
    }
    /// <summary>
    /// 当前生命
    /// </summary>
    float d_hp;
    public static float hp
    {
        get { return instance.d_hp; }
        // Clamps to 0..maxHp, so maxHp must be set first. With maxHp 100, assigning 130 stores 100
        // and assigning -5 stores 0. While maxHp is still 0, every assignment stores 0.
        set { instance.d_hp = Mathf.Min(instance.d_maxHp, Mathf.Max(value, 0)); }
    }
    /// <summary>
    /// Armor absorbs damage first and only the excess reaches hp. With armor 30, 50 damage leaves
    /// armor 0 and takes 20 hp. Damage exactly equal to armor takes the else branch, which takes 0
    /// hp and zeroes armor.
    /// </summary>
    public static void HpMinus(float val)
    {
        //优先扣除护甲量
        if (vehicleArmor > val)
        {
            vehicleArmor -= val;
        }
        else {
            hp -= (val - vehicleArmor);
            vehicleArmor = 0;
        }
    }
    /// <summary>
    /// 最大生命
    /// </summary>
    float d_maxHp;
    public static float maxHp { get { return instance.d_maxHp; } set { instance.d_maxHp = value; } }
    /// <summary>
    /// 杀敌总数
    /// </summary>
    int d_kills=0;
    public static int kills { get { return instance.d_kills; } set { instance.d_kills = value; } }
    /// <summary>
    /// 星星总数
    /// </summary>
    int d_stars;
    public static int stars { get { return instance.d_stars; } set { instance.d_stars = value; } }

    int d_score;
    /// <summary>
    /// 游戏里分数
    /// </summary>
    public static int score { get { return instance.d_score; } set { instance.d_score = value; } }

    /// <summary>
    /// 游戏获取经验值
    /// </summary>
    public static int experience { get { return (int)(instance.d_score * instance.d_expBonus * 5f / 197f); } }

    //车辆装甲值
    public static float vehicleArmor { get; set; }
    //车辆最大装甲值
    float d_vehicleArmorMax;
    /// <summary>
    /// 车辆最大装甲值,当最大值改变时，当前值与最大值保持相等（比如加了buff）
    /// </summary>
    public static float vehicleArmorMax { get { return instance.d_vehicleArmorMax; } set { vehicleArmor = value; instance.d_vehicleArmorMax = value; } }


    float d_deOilPer;
    public static float deOilPer
    {
        get
        {
            return instance.d_deOilPer;
        }
        set
        {
            instance.d_deOilPer = value;
        }
    }
    public static int totalScore
    {
        get
        {
            // Each part is truncated separately. With score 1000 and ScoreBonus 1.5 the first part
            // is 1500, 4 kills add 92 and mileage 2345 adds 234, for a total of 1826.
            return (int)(instance.d_score * instance.d_scoreBonus) + instance.d_kills * 23 + (int)(instance.d_mileage * 0.1f);
        }
    }

    public static int totalGolden
    {
        get
        {
            // Depends on the main panel's GoldenRate and the battle's collected gold, so both must
            // exist when this is read.
            return (int)(totalScore * GSPanelMain.instance.GoldenRate) + GameDataMng.BattleInfo.Gold;
        }
    }

    PlayerLane d_lane;
    public static PlayerLane lane { get { return instance.d_lane; } set { instance.d_lane = value; } }

    /// <summary>
    /// 游戏经验倍数加成系数，由buff赋值
    /// </summary>
    float d_expBonus = 1.0f;
    public static float ExpBonus { get { return instance.d_expBonus; } set { instance.d_expBonus = value; } }
    /// <summary>
    /// 游戏得分加成系数，由buff赋值
    /// </summary>
    float d_scoreBonus = 1.0f;
    public static float ScoreBonus { get { return instance.d_scoreBonus; } set { instance.d_scoreBonus = value; } }
    float d_time;
    public static float GameTime
    {
        get
        {
            return instance.d_time;
        }
        set
        {
            instance.d_time = value;
            int missionTime = MissionManager.Share.GetMissionTime();
            // A mission time of 0 means no limit. Each assignment at or past the limit, while the
            // mission is unfinished, calls OnMissionFail.
            if (missionTime > 0 && value >= missionTime && !MissionManager.Share.isFinish())
            {
                GSPanelMain.instance.OnMissionFail();
            }
        }
    }

    void Awake()
    {
        instance = this;
    }
}
