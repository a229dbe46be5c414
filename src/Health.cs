/*
 * Keeps a float health value for an object and turns incoming hits into state changes and signals.
 * Every OnDamage overload returns early once the object is dead and may rescale the damage through
 * killTYpe. Each then passes the amount to ApplyDamege or ApplyDamageLaser, which lower health,
 * count hits, raise damageSignals and, at zero, mark the object dead and raise dieSignals. The hit
 * overloads also stamp the time of fire, laser or impact effects, and Update hides each effect
 * after its timeout while a burning fire keeps draining health. Set HealthValue first, because it
 * sets the maximum that killTYpe scaling and IsFirstHit use.
 */
using UnityEngine;

[AddComponentMenu("General/Health")]
public class Health : MonoBehaviour
{
    /// <summary>
    /// The three signals below are plain delegates that listeners attach to, and they are invoked
    /// only after a null check.
    /// </summary>
    public delegate void VoidDelegate();
    public VoidDelegate damageSignals { get; set; }
    public VoidDelegate dieSignals { get; set; }
    public VoidDelegate bumpSignals { get; set; }

    public bool invincible; //is invincible?

    public GameObject damageEffect;

    /// <summary>
    /// When above zero, each hit removes d_maxHealth / killTYpe no matter what the weapon deals.
    /// With killTYpe 4 and a maximum of 200, each hit removes 50, so four hits kill.
    /// </summary>
    public int killTYpe;
    public GameObject fireEffect;
    public GameObject laserEffect;

    /// <summary>
    /// Once set, every OnDamage overload returns at once. The HealthValue setter does not clear it.
    /// </summary>
    bool dead;
    int mHitCnt;

    //max health
    float d_maxHealth;
    float health;

    public bool isLaser;

    /// <summary>
    /// The timestamps start at -10, so Time.time is already past the timeout on the first frame and
    /// each effect is hidden at startup.
    /// </summary>
    float d_damageTime = -10;
    float d_damageTimeout = 0.3f;

    float d_fireTime = -10;
    float d_fireTimeout = 2;

    float d_laserTime = -10;
    float d_laserTimeout = 0.1f;

    void Awake()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (fireEffect)
        {
            // While a fire hit is under 2 s old, health burns at 10 per second, so a full 2 s burn
            // removes about 20. The burn skips damageSignals and the hit count.
            if (Time.time > d_fireTime + d_fireTimeout)
            {
                fireEffect.SetActive(false);
            }
            else
            {
                if (dead)
                    return;

                if (invincible)
                    return;

                health -= Time.deltaTime * 10;
                if (health <= 0)
                {
                    health = 0.0f;
                    dead = true;

                    if (dieSignals != null)
                        dieSignals();
                }
            }
        }

        if (laserEffect)
        {
            // Laser turn off
            if (Time.time > d_laserTime + d_laserTimeout)
            {
                laserEffect.SetActive(false);
            }
        }

        if (damageEffect)
        {
            if (Time.time > d_damageTime + d_damageTimeout)
            {
                damageEffect.SetActive(false);
            }
        }
    }

    public int hitCnt
    {
        get { return mHitCnt; }
    }
    public float HealthValue
    {
        get { return health; }
        // Sets the current and maximum health together and resets the hit count. HealthValue = 100
        // gives a maximum of 100.
        set
        {
            health = value;
            d_maxHealth = health;
            mHitCnt = 0;
        }
    }
    public void OnDamage(BarrierData data, bool fire)
    {
        if (dead)
            return;

        float amount = data.weaponDamage;

        // Amounts of 10000 or more skip the scaling. With killTYpe 3 and a maximum of 90, a weapon
        // damage of 5 becomes 30, while 20000 stays 20000.
        if (killTYpe > 0 && amount < 10000)
        {
            amount = d_maxHealth / killTYpe;
        }
        // A zero or negative amount is ignored, which includes a scaled hit when d_maxHealth is
        // still 0.
        if (amount <= 0)
        {
            return;
        }
        if (fire && fireEffect)
        {
            d_fireTime = Time.time;
            fireEffect.SetActive(true);
        }

        // Matched on the name of the damage data to count a mission statistic.
        if (data.name.Contains("GasolineCask"))
        {
            MissionManager.Share.Count("GasolineCaskKill");
        }

        ApplyDamege(amount);
    }

    //for scripted, not laser
    public void OnDamage(float amount, bool fire)
    {
        if (dead)
            return;

        if (killTYpe > 0 && amount < 10000)
        {
            amount = d_maxHealth / killTYpe;
        }
        if (amount <= 0)
        {
            return;
        }
        if (fire && fireEffect)
        {
            d_fireTime = Time.time;
            fireEffect.SetActive(true);
        }
        ApplyDamege(amount);
    }

    //for laser
    public void OnDamage(float amount, Vector3 fromDirection, Vector3 damagePosition, bool laser)
    {
        if (dead)
            return;

        // This overload always scales when killTYpe is positive, with no 10000 bypass. It also
        // sets isLaser, which later makes death hide the Model child.
        if (killTYpe > 0)
        {
            amount = d_maxHealth / killTYpe;
        }
        if (amount <= 0)
        {
            return;
        }
        isLaser = true;
        ApplyDamageLaser(amount, fromDirection, damagePosition);
    }

    //for bullet
    public void OnDamage(float amount, Vector3 fromDirection, Vector3 damagePosition)
    {
        if (dead)
            return;

        if (killTYpe > 0)
        {
            amount = d_maxHealth / killTYpe;
        }
        if (amount <= 0)
        {
            return;
        }
        if (damageEffect)
        {
            // The effect is switched off and then on so it restarts at the new hit point. Update
            // hides it 0.3 s after this timestamp.
            d_damageTime = Time.time;
            damageEffect.SetActive(false);
            damageEffect.transform.rotation = Quaternion.LookRotation(fromDirection, Vector3.up);
            damageEffect.transform.position = damagePosition;
            damageEffect.SetActive(true);
        }
        ApplyDamege(amount);
    }

    /// <summary>
    /// An instant kill that ignores killTYpe, turns the object to face fromDirection, and raises
    /// bumpSignals rather than dieSignals.
    /// </summary>
    public void OnDamage(Vector3 fromDirection)
    {
        if (dead)
            return;

        if (invincible)
            return;

        transform.rotation = Quaternion.LookRotation(fromDirection, Vector3.up);
        health = 0.0f;
        dead = true;

        if (bumpSignals != null)
            bumpSignals();
    }


    //avoid ui not work / //bullet
    public bool IsFirstHit()
    {
        // True until health first drops below the maximum set through HealthValue.
        if (health < d_maxHealth)
            return false;
        return true;
    }

    // apply damage for current health.
    void ApplyDamageLaser(float amount, Vector3 fromDirection, Vector3 damagePosition)
    {
        // An invincible object gets no hit count, no effect and no signal.
        if (invincible)
            return;

        // Clamped at zero here, unlike ApplyDamege, where health may go negative until the death
        // branch resets it.
        health = Mathf.Max(0, health - amount);
        if (amount > 0)
        {
            mHitCnt++;
        }
        if (laserEffect)
        {
            d_laserTime = Time.time;

            laserEffect.transform.rotation = Quaternion.LookRotation(fromDirection, Vector3.up);
            laserEffect.transform.position = damagePosition;
            laserEffect.SetActive(true);

            TextureColorChange tcc = null;
            if ((tcc = gameObject.GetComponent<TextureColorChange>()) != null)
            {
                // Maps the health ratio onto a grey level from 20/255 to 1. A full ratio gives
                // white, a ratio of 0.5 gives (20 + 117.5) / 255 ≈ 0.54, and 0 gives about 0.08.
                float temp = (HealthValue / d_maxHealth);
                temp = (20 + temp * (255 - 20)) / 255;
                tcc.SetSpecilShow(new Color(temp, temp, temp));
            }
        }
        if (damageSignals != null)
        {
            damageSignals();
        }
        if (health <= 0)
        {
            
            // A laser kill hides the child named Model.
            if (isLaser && laserEffect)
            {
                GameObject go = GenericHelper.FindChildByName(gameObject, "Model", true);
                if (go != null)
                    go.SetActive(false);

            }
            health = 0.0f;
            dead = true;

            if (dieSignals != null)
                dieSignals();
        }
    }

    // apply damage for current health.
    void ApplyDamege(float amount, bool laser = false)
    {
        if (invincible)
            return;

        // Health may briefly go below zero. The death branch below resets it to exactly 0.
        health -= amount;
        if (amount > 0)
        {
            mHitCnt++;
        }
        if (damageSignals != null)
        {
            damageSignals();
        }
        if (health <= 0)
        {
            if (isLaser && laserEffect)
            {
                GameObject go = GenericHelper.FindChildByName(gameObject, "Model", true);
                if (go != null)
                    go.SetActive(false);

            }
            health = 0.0f;
            dead = true;

            if (dieSignals != null)
                dieSignals();
        }
    }
}
