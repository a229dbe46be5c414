/*
 * Shows a weapon card with its name and picture and offers unlock or upgrade. Start wires the
 * click handlers and sets the lock view from weaponData, so weaponData must be assigned before
 * Start runs. Confirming the unlock clears the locked flag, spends the price in gold and refreshes
 * the view.
 */
using UnityEngine;

[AddComponentMenu("UI/Weapon Card")]
public class WeaponCard : MonoBehaviour
{
    public UIButton     m_buttonCard;
    public UILabel      m_weaponName;
    public UISprite     m_weaponPicture;
    public GameObject   m_lockButton;
    public GameObject   m_upgradeButton;

    public WeaponData   weaponData { get; set; }

	#region UnityEvent
	void Start () 
    {
        UIEventListener.Get(gameObject).onClick += OnEquip;
        UIEventListener.Get(m_lockButton).onClick += OnLock;
        UIEventListener.Get(m_upgradeButton).onClick += OnUpgrade;

        bool    locked          =   weaponData.locked;
        // A locked card is disabled and shows only the lock button; an unlocked card shows only
        // the upgrade button.
        m_buttonCard.isEnabled  =   !locked;
        m_lockButton.SetActive(locked);
        m_upgradeButton.SetActive(!locked);

        m_weaponName.text       =   weaponData.name;
        m_weaponPicture.spriteName = weaponData.picture;
	}
	
	void Update () 
    {
	
	}
	#endregion
	#region Function
    void OnEquip(GameObject   go)
    {
    }

    void OnLock(GameObject go)
    {
        UIMainMenu.instance.ShowConfirm("花费" + weaponData.itemId + "钻石或" + weaponData.price + "金币解锁该武器，是否继续？", OnUnlock);
    }

    void OnUnlock(GameObject go)
    {
        weaponData.locked = false;
        GameDataMng.UserInfo.UseGold(weaponData.price);

        bool locked = weaponData.locked;
        m_buttonCard.isEnabled = !locked;
        m_lockButton.SetActive(locked);
        m_upgradeButton.SetActive(!locked);
        
    }

    void OnUpgrade(GameObject go)
    {
        UIMainMenu.instance.ShowWeaponUpgrade(weaponData);
    }
	#endregion
}
