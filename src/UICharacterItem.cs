/*
 * Shows one character model in a UI slot. Init loads the role's UI prefab as a child and finds the
 * lock marker, and Show must come after it. Show picks a layer and tint by selection, refreshes
 * the lock from the user data and plays the standby animation for the selected weapon's type. It
 * also attaches that weapon to the hands. Clear destroys the model and weapons and then removes
 * this component.
 */
using UnityEngine;

public class UICharacterItem : MonoBehaviour
{
	private GameObject uiCharater;
	private GameObject uiLock;
	
	private RoleInfo roleInfo;
	private GameObject weaponLeft;
	private GameObject weaponRight;

	//layer
	private string layer;
	private Color color;
	
	/// <summary>
	/// Indexed by the weapon's typeId, which must be 0, 1 or 2.
	/// </summary>
	private readonly string[] ANIMATION_NAME = {"SH_Standby", "BH_Standby", "SPH_Standby"};
	/// <summary>
	/// Unselected models are tinted dark grey, about 0.25 per channel, and selected ones lighter,
	/// about 0.59.
	/// </summary>
	private readonly Color DEFAULT_COLOR = new Color(0x40 / 255f, 0x40 / 255f, 0x40 / 255f);
	private readonly Color SELECT_COLOR = new Color(0x96 / 255f, 0x96 / 255f, 0x96 / 255f);

	/// <summary>
	/// Starts at -1 so the first Show builds the weapons, unless a weapon id is itself -1.
	/// </summary>
	private int lastWpID = -1;
	
	
	public void Init(RoleInfo roleInfo)
	{
		this.roleInfo = roleInfo;
		GameObject prefab = Resources.Load<GameObject>(roleInfo.GetUIName());
		uiCharater = NGUITools.AddChild(gameObject, prefab);
		uiLock = GenericHelper.FindChildByName(gameObject, "locked", true);
	}

	public void Show(bool isSelected)
	{
		if(isSelected)
		{
			layer = "ModelUI";
			color = SELECT_COLOR;
		}
		else
		{
			layer = "Default";
			color = DEFAULT_COLOR;
		}

		ShowLock();
		ShowCharater();
		ShowWeapon();
	}

	private void ShowCharater()
	{

		GameObject model = GenericHelper.FindChildByName(uiCharater, "Model", true);
		Animation animation = model.GetComponent<Animation>();
		WeaponData weaponData = GameRuntimeData.GetPlayerWeaponSelected();
		if(weaponData != null)
		{
			animation.Play(ANIMATION_NAME[weaponData.typeId]);
		}
		// The model moves to "ModelUI" only while selected, whereas weapons are always put on
		// "ModelUI".
		GenericHelper.SetLayer(uiCharater, layer);
		uiCharater.GetComponentInChildren<SkinnedMeshRenderer>().material.color = color;
	}

	private void ShowLock()
	{
		// Re-reads the role by ID so the lock reflects the latest user data.
		roleInfo = GameDataMng.UserInfo.GetOneRoleInfo(roleInfo.ID);
		uiLock.SetActive(!roleInfo.IsUnLock());
	}

	private void ShowWeapon()
	{
		WeaponData weaponData = GameRuntimeData.GetPlayerWeaponSelected();
		// No selected weapon leaves the hands as they are, as ShowCharater leaves the animation.
		if(weaponData == null) return;
		// Same weapon as before skips rebuilding; the weapons already held only take the new colour.
		if(lastWpID == weaponData.id) {
			if(weaponRight) weaponRight.GetComponentInChildren<MeshRenderer>().material.color = color;
			if(weaponLeft) weaponLeft.GetComponentInChildren<MeshRenderer>().material.color = color;
			return;
		}
		lastWpID = weaponData.id;

		ClearWeapon();

		// The prefab is loaded once and cloned into the main hand, and into the off hand too when
		// the weapon is two-handed.
		GameObject prefab = Resources.Load<GameObject>(weaponData.prefabUI);
		ShowOneWeapon(prefab, ref weaponRight, "main_hand");
		if(weaponData.offHand)
		{
			ShowOneWeapon(prefab, ref weaponLeft, "off_hand");
		}
	}

	/// <summary>
	/// Clones the prefab under the hand's weaponScale child, stores it through ref in the given
	/// field and tints it.
	/// </summary>
	private void ShowOneWeapon(GameObject prefab, ref GameObject weapon, string name)
	{
		GameObject hand = GenericHelper.FindChildByName(uiCharater, name, true);
		GameObject weaponScale = GenericHelper.FindChildByName(hand, "weaponScale", true);
		weapon = NGUITools.AddChild(weaponScale, prefab);
		GenericHelper.SetLayer(weapon, "ModelUI");
		weapon.GetComponentInChildren<MeshRenderer>().material.color = color;
	}

	private void ClearWeapon()
	{
		if(weaponLeft)
			Destroy(weaponLeft);
		if(weaponRight)
			Destroy(weaponRight);
	}

	public void Clear()
	{
		if(uiCharater)
			Destroy(uiCharater);
		ClearWeapon();
		// Destroys only this component; the slot's GameObject stays.
		Destroy(this);
	}
}
