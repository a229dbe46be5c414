/*
 * Holds up to two weapons for one character, builds them from prefabs and controls which one is
 * shown. InitWeapon fills a slot and leaves it hidden. EquipWeapon and DischargeWeapon show or
 * hide the current slot. SwitchWeapon, GetWeapon and RestoreWeapon each move the current index,
 * hide the old weapon, show the new one and then invoke switchDelegate. Slot 1 is the extra
 * weapon, and SwitchWeapon will only move to it from slot 0 once its volume is full.
 */
using UnityEngine;

[AddComponentMenu("Weapon/Arsenal")]
public class Arsenal : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before Awake runs and after the
    /// component is destroyed.
    /// </summary>
    public static Arsenal instance;

    public Transform offHand;

    public delegate void OutsideDelegate();

    /// <summary>
    /// Index of the shown slot, starting at 0; d_preWeapon holds the slot left by the last
    /// GetWeapon, for RestoreWeapon.
    /// </summary>
    int d_curWeapon;
    int d_preWeapon;
    Weapon[] d_weapons = new Weapon[2];

    public Weapon equipedWeapon
    {
        get { return d_weapons[d_curWeapon]; }
    }
    /// <summary>
    /// Slot 1; while it is null, SwitchWeapon does nothing.
    /// </summary>
    public Weapon ExtraWeapon
    {
        get { return d_weapons[1]; }
    }

    /// <summary>
    /// Invoked after each weapon change made by SwitchWeapon, GetWeapon and RestoreWeapon; it may
    /// be null.
    /// </summary>
    public OutsideDelegate switchDelegate
    {
        get;
        set;
    }

    /// <summary>
    /// Sets the audio volume.
    /// </summary>
    /// <param name="volume">范围[0,1] 当为0.0f时 为静音</param>
    public void SetAudioVolume(float volume)
    {
        foreach (var weapon in d_weapons)
        {
            if (weapon != null)
                weapon.SetAudioVolume(volume);
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void InitWeapon(int index, WeaponInfo wd)
    {
        // Only the upper bound is checked, so an index of 2 or more leaves the arsenal unchanged.
        if (index < d_weapons.Length)
        {
            // load weapon prefab
            GameObject weaponObj = Instantiate(Resources.Load<GameObject>(wd.GetPrefab())) as GameObject;
            if (weaponObj != null)
            {
                // The copy is placed under the child named weaponScale and reset to zero position,
                // identity rotation and unit scale, so it takes that child's placement.
                weaponObj.transform.parent = GenericHelper.FindChildByName(gameObject, "weaponScale", true).transform;
                weaponObj.transform.localPosition = Vector3.zero;
                weaponObj.transform.localRotation = Quaternion.identity;
                weaponObj.transform.localScale = Vector3.one;
                d_weapons[index] = weaponObj.GetComponent<Weapon>();
            }

            if (wd.GetBaseData().offHand)
            {
                // load off-hand weapon prefab
                GameObject offHandObj = Instantiate(Resources.Load<GameObject>(wd.GetPrefab())) as GameObject;
                offHandObj.transform.parent = GenericHelper.FindChildByName(offHand.gameObject, "weaponScale", true).transform;
                offHandObj.transform.localPosition = Vector3.zero;
                offHandObj.transform.localRotation = Quaternion.identity;
                offHandObj.transform.localScale = Vector3.one;
                d_weapons[index].offHandWeapon = offHandObj.GetComponent<Weapon>();
                d_weapons[index].offHandWeapon.weaponData = wd;
                d_weapons[index].offHandWeapon.isOffHand = true;
                d_weapons[index].offHandWeapon.isBothShoot = wd.GetBaseData().isBothShoot;
                d_weapons[index].offHandWeapon.isComponent = false;
            }
            else
            {
                // Without an off-hand, both the off-hand and component links are cleared.
                d_weapons[index].offHandWeapon = null;
                d_weapons[index].componentWeapon = null;
            }

            // bind weapon data
            d_weapons[index].weaponData = wd;
            d_weapons[index].isOffHand = false;
            d_weapons[index].isComponent = false;

            // The weapon is bound to its data, initialised and then hidden, so it only appears
            // through EquipWeapon or a switch.
            d_weapons[index].InitFS();
            d_weapons[index].gameObject.SetActive(false);
        }
    }

    public void EquipWeapon()
    {
        // Shows the current slot; DischargeWeapon hides it without changing the index.
        d_weapons[d_curWeapon].gameObject.SetActive(true);
    }

    public void DischargeWeapon()
    {
        d_weapons[d_curWeapon].gameObject.SetActive(false);
    }

    public void SwitchWeapon()
    {
        if (null == ExtraWeapon)
            return;
        // From slot 0, the extra weapon can be reached only once its volume has reached its
        // maximum; moving back from slot 1 has no such check.
        if (ExtraWeapon.weaponData.GetVolume() < ExtraWeapon.weaponData.GetMaxVolume()
            && d_curWeapon == 0)
            return;
		d_weapons[d_curWeapon].gameObject.SetActive(false);

        do
        {
            // Steps cyclically past empty slots: from slot 0 the next is (0 + 1) % 2 = 1, and from
            // slot 1 it is (1 + 1) % 2 = 0.
            d_curWeapon = (d_curWeapon + 1) % d_weapons.Length;
        }
        while (d_weapons[d_curWeapon] == null);
        d_weapons[d_curWeapon].gameObject.SetActive(true);

        if (switchDelegate != null)
            switchDelegate();
    }

    /// <summary>
    /// Gets the weapon by name.
    /// </summary>
    /// <param name="weaponName">Weapon name.</param>
    public void GetWeapon(string weaponName)
    {
        // Drops everything up to and including the first underscore, so "A_B" becomes "B"; with no
        // underscore, IndexOf returns -1 and the whole string is kept.
        string name = weaponName.Substring(weaponName.IndexOf("_") + 1);
        for (int i = 0; i < d_weapons.Length; i++)
        {
            // Case-insensitive prefix match over the filled slots, and the first slot that matches
            // wins. If none match, both indices keep their values.
            if (d_weapons[i] != null && d_weapons[i].gameObject.name.StartsWith(name, System.StringComparison.OrdinalIgnoreCase))
            {
                d_preWeapon = d_curWeapon;
                d_curWeapon = i;
                break;
            }
        }
        // Hidden before the current one is shown, so naming the weapon in hand keeps it shown.
        d_weapons[d_preWeapon].gameObject.SetActive(false);
        d_weapons[d_curWeapon].gameObject.SetActive(true);
        if (switchDelegate != null)
            switchDelegate();
    }

    /// <summary>
    /// Restores the previous weapon.
    /// </summary>
    public void RestoreWeapon()
    {
        // Hides before showing, so when both indices are equal the weapon stays visible;
        // d_preWeapon is not updated, so a second call changes nothing.
        d_weapons[d_curWeapon].gameObject.SetActive(false);
        d_weapons[d_preWeapon].gameObject.SetActive(true);
        d_curWeapon = d_preWeapon;
        if (switchDelegate != null)
            switchDelegate();

    }
}
