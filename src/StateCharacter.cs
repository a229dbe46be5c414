/*
 * Shows the selected character's name, health and armour on a single list item, with buttons to
 * return to the previous state or open the upgrade panel. The first entry finds the buttons under
 * root, wires their handlers and clones the item template. Later entries only refresh that item's
 * labels from the role selected at that time. root must be assigned before OnEnter.
 */
using UnityEngine;

public class StateCharacter : SceneState
{
	private GameObject buttonReturn;
	private GameObject buttonGolden;
	private GameObject buttonDiamond;
	private GameObject buttonUp;
	private GameObject buttonUpgrade;

	private GameObject characterList;
	private GameObject characterListItem;
	/// <summary>
	/// The one cloned item, reused on later entries so the grid never gets a second copy.
	/// </summary>
	private GameObject characterItem;

	public GameObject root;

	private string buttonNameReturn = "Button - Return";
	private string buttonNameUp = "Button - Up";
	private string buttonNameUpgrade = "Button - Upgrade";

	private string shopListName = "UIGrid";
	private string shopListItemName = "Template_Item";
	
	private string labelCharacterName = "名字 ";
	private string labelCharacterHp = "生命值：";
	private string labelCharacterDefence = "护甲值：";

    private bool m_start = false;
	
	public override  void OnEnter()
	{
		base.gameObject.SetActive (true);
		UIStateManager.share.ShowCommon (false);
        Init();
	}
	public override void OnLeave ()
	{
		base.gameObject.SetActive(false);
	}	
    /// <summary>
    /// Guard so button handlers and the list item are set up only once; a later entry refills the
    /// item for the role selected now.
    /// </summary>
    private void Init()
    {
        if (m_start)
        {
            InitCharacterList();
            return ;
        }
        m_start = true;

        init();
    }

	/// <summary>
	/// Finds the three buttons by name under root and sets their click handlers; the Up button's
	/// handler is cleared.
	/// </summary>
	private void init()
	{
		buttonReturn = GenericHelper.FindChildByName(root, buttonNameReturn, true);
		buttonUp = GenericHelper.FindChildByName(root, buttonNameUp, true);
		buttonUpgrade = GenericHelper.FindChildByName(root, buttonNameUpgrade, true);
		
		UIEventListener.Get (buttonReturn).onClick = OnReturnMain;
		UIEventListener.Get (buttonUpgrade).onClick = OnUpgrade;
		UIEventListener.Get (buttonUp).onClick = null;
		
		InitCharacterList ();
	}

	private void InitCharacterList()
	{
		characterList = GenericHelper.FindChildByName(root, shopListName, true);
		characterListItem = GenericHelper.FindChildByName(characterList, shopListItemName, true);

		// Runs exactly once: a single item for the selected role, cloned on the first entry only.
		for(int items = 0; items < 1; items++){
			GameObject item = characterItem != null ? characterItem : (characterItem = NGUITools.AddChild(characterList, characterListItem));
			item.SetActive(true);

			// Labels are read from the role selected at this entry, so a role changed since the
			// last visit shows here.
			PlayerData playerData = GameDataMng.UserInfo.GetRoleSelected();
		
			GameObject characterName = GenericHelper.FindChildByName(item,"CharacterName",true);
			characterName.GetComponentInChildren<UILabel>().text = labelCharacterName + playerData.name;
			
			GameObject characterHp = GenericHelper.FindChildByName(item,"CharacterHp",true);
			characterHp.GetComponentInChildren<UILabel>().text = labelCharacterHp + playerData.hp;

			GameObject characterDefence = GenericHelper.FindChildByName(item,"CharacterDefence",true);
			characterDefence.GetComponentInChildren<UILabel>().text = labelCharacterDefence + playerData.armor;
		}
		
		// Asks the grid to lay out its children again after the item was added or updated.
		characterList.GetComponent<UIGrid>().repositionNow = true;

	}

	private void OnReturnMain(GameObject go)
	{
		// Goes back to whichever state was active before this one, through the parent state
		// manager.
		mStateParent.ToStateLast();
	}

	/// <summary>
	/// Swaps panels under the same parent: hides this root and shows the sibling upgrade panel,
	/// without leaving this state.
	/// </summary>
	private void OnUpgrade(GameObject go)
	{
		root.SetActive (false);
		GameObject panelUpgrade = GenericHelper.FindChildByName(root.transform.parent.gameObject,"Panel - CharacterUpgrade",true);
		panelUpgrade.SetActive (true);

	}
}
