/*
 * Holds inspector settings for a weapon list: a card object, a list type, and card width and
 * height. Its Start and Update do nothing.
 */
using UnityEngine;
using LitJson;

[AddComponentMenu("UI/Weapon Scroll")]
public class WeaponScroll : MonoBehaviour {

    public enum WeaponListType
    {
        WeaponListDefault,
        WeaponListShoot,
    }
    public GameObject   m_weaponCard;
    public WeaponListType m_weaponlist;

    public float    m_cardWidth;
    public float    m_cardHeight;

    GameObject      _gameObject;

	#region UnityEvent
	void Start () {
	
	}
	
	void Update () {
	
	}
	#endregion
}
