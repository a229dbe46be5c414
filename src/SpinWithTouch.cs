/*
 * Runs a three-hero selection carousel on rotateGroup. Drags and index clicks turn the group 120
 * degrees per step with iTween. mState blocks further turns until OnTurnCameraComplete runs. Each
 * step relayers and recolours every hero's weapons so that only the selected hero's weapons are
 * highlighted. On completion, the info panel shows either upgrade controls or an unlock price, and
 * the role is selected in user data.
 */
using UnityEngine;

[AddComponentMenu("Character/Spin With Touch")]
public class SpinWithTouch : MonoBehaviour
{
	/// <summary>
	/// The 120-degree step (360 / 3) and the index wrap depend on this count; the decrement wrap
	/// below writes 2 directly.
	/// </summary>
	private const int heroesNumber = 3;
   	public float speed = 1;
	private Color defaultColor = new Color(64/255f,64/255f,64/255f);
	private Color selectColor = new Color(150/255f,150/255f,150/255f);
	
	// 层级
	public LayerMask defaultLayer;
	public LayerMask modelUILayer;
		
	// 旋转对象
	public  Transform rotateGroup;
	
	// 转换状态
	private bool mState = false;

	// 角色id
	private int d_characterId = 0;
	
	// 右侧英雄信息界面
	public GameObject PlayCharacterInfo=null;
	//转向
    public GameObject m_buttonPrepare=null;
    public GameObject m_prepareLeft=null;
    public GameObject m_prepareRight=null;
    private GameObject m_lockLevelButton;
    private GameObject m_goldPicture;
    private GameObject m_roleUpgradeTip;
	
	
	void  OnDrag ( Vector2 delta )
	{
        // Clearing the click notification stops a drag from also counting as a click when the
        // touch is released.
        UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;
        // Dragging right rotates by -120 degrees and lowers the index; dragging left rotates by
        // +120 degrees and raises it. Drag events that arrive during a turn are ignored by the
        // mState check.
        if (delta.x>0)
        {
            TurnCamera(false, true);
        }
        else {
            TurnCamera(true, true);
        }
	}

    //点击图标查看英雄信息，转向
    public void TurnCamera(int idx)
    {
        //当前已经被选中
        if (d_characterId==idx)
        {
            // Tapping the hero already shown only restores the stored selection; no turn happens.
            GameRuntimeData.currentSelectPeople = GameDataMng.UserInfo.RoleSelected;
            return;
        }
        // Steps from the hero shown to idx: one step turns one way, two steps turn 3 - 2 = 1 step
        // the other way. These steps pass isTurn false, so d_characterId keeps the value set here.
        int steps = (idx - d_characterId + heroesNumber) % heroesNumber;
        d_characterId = idx;
        // Example: shown 0, idx 2 gives steps (2 - 0 + 3) % 3 = 2, so one right-to-left turn.
        // Shown 2, idx 0 gives steps 1, so one left-to-right turn.
        if (steps <= 1)
        {
            for (int i = 0; i < steps; i++)
            {
                TurnCamera(true, false);
            }
        }
        else
        {
            for (int i = 0; i < heroesNumber - steps; i++)
            {
                TurnCamera(false, false);
            }
        }
    }

	private void TurnCamera( bool leftToRight, bool isTurn )
	{
		if( mState )
		{
			// 正在转换中，不能再次点击
			return;
		}
		
		// Turns stay blocked until the group tween's completion callback clears this flag.
		mState = true;
		
		// The target angle is relative to the group's angle when the turn starts.
		Vector3 rotation = rotateGroup.eulerAngles;

		if( leftToRight )
		{
			rotation.y += 360f / heroesNumber;
			if(isTurn) 
				d_characterId = (++d_characterId) % heroesNumber;
		}
		else
		{
			rotation.y -= 360f / heroesNumber;
			if(isTurn) 
			{
				// Stepping down from 0 wraps to the last hero, index 2.
				if( d_characterId <= 0 )
				{
					d_characterId = 2;
				}
				else
				{
					--d_characterId;
				}
			}
		}
		
		// The group rotates over 0.5 seconds, and iTween then calls OnTurnCameraComplete by name
		// on this object.
		iTween.RotateTo(rotateGroup.gameObject, iTween.Hash("rotation", rotation, "time", 0.5f, 
			"oncompletetarget", gameObject, "oncomplete", "OnTurnCameraComplete", "easetype", iTween.EaseType.linear));
		
		// 旋转模型
		for( int i = 0; i < heroesNumber; ++i )
		{
			// Children Player_1 to Player_3 correspond to indices 0 to 2.
			GameObject playerObj = GenericHelper.FindChildByName(rotateGroup.gameObject, "Player_" + (i + 1), true);
			// dest is read before the group moves, so the tween below aims each model back at its
			// current world angles while the group turns.
			Vector3 dest = playerObj.transform.eulerAngles;
			
			// Weapons can come from three places, and any of them may be absent, hence the null
			// checks.
			GameObject weakWeaponObj = GenericHelper.FindChildByPartName(playerObj, "P_M_", "weapon", true);
			GameObject mainHand = GenericHelper.FindChildByName(playerObj, "main_hand", true);
			GameObject offHand = GenericHelper.FindChildByName(playerObj, "off_hand", true);

			GameObject mainHandWeapon = GenericHelper.FindChildByPartName(mainHand, "W_M_", true);
			GameObject mainoffHandWeapon = GenericHelper.FindChildByPartName(offHand, "W_M_", true);

			// 当前选中的角色
			if( i == d_characterId )
			{
				// 统一携带武器的层级
				if( weakWeaponObj != null )
				{
						// Only the selected hero's weapons go to the ModelUI layer with the
						// brighter grey (150 against 64). Layers are looked up by name, not
						// through the LayerMask fields.
						weakWeaponObj.layer = LayerMask.NameToLayer("ModelUI");
						weakWeaponObj.GetComponent<SkinnedMeshRenderer>().material.color = selectColor;
				}
				
				if( mainHandWeapon != null )
				{
					mainHandWeapon.layer = LayerMask.NameToLayer("ModelUI");
					mainHandWeapon.GetComponent<MeshRenderer>().material.color = selectColor;
				}
				
				if(mainoffHandWeapon != null )
				{
					mainoffHandWeapon.layer = LayerMask.NameToLayer("ModelUI");
					mainoffHandWeapon.GetComponent<MeshRenderer>().material.color = selectColor;
					
				}
			}
			else
			{
				// 统一携带武器的层级
				if( weakWeaponObj != null )
				{
					weakWeaponObj.layer = LayerMask.NameToLayer("Default");
					weakWeaponObj.GetComponent<SkinnedMeshRenderer>().material.color = defaultColor;
				}
				
				if( mainHandWeapon != null )
				{
					mainHandWeapon.layer = LayerMask.NameToLayer("Default");
					mainHandWeapon.GetComponent<MeshRenderer>().material.color = defaultColor;
				}
				
				if(mainoffHandWeapon != null )
				{
					mainoffHandWeapon.layer = LayerMask.NameToLayer("Default");
					mainoffHandWeapon.GetComponent<MeshRenderer>().material.color = defaultColor;
				}
			}
			
			// These tweens have no oncomplete callback, so only the group tween clears mState.
			iTween.RotateTo(playerObj, iTween.Hash("rotation", dest, "time", 0.5f, "oncompletetarget", gameObject, "easetype", iTween.EaseType.linear));
		}
        Debug.Log(d_characterId);
    }
    public void OnTurnCameraComplete()
    {
		mState = false;

        // An index passed to TurnCamera(int) can exceed the range; for example, 4 becomes 4 % 3 =
        // 1 here.
        if (d_characterId < heroesNumber)
            GameRuntimeData.currentSelectPeople = d_characterId;
        else
            GameRuntimeData.currentSelectPeople = d_characterId % heroesNumber;
		RoleInfo roleInfo = GameDataMng.UserInfo.GetOneRoleInfo(GameRuntimeData.currentSelectPeople);
        GenericHelper.FindChildByName(PlayCharacterInfo, "LabelName", true).GetComponent<UILabel>().text = roleInfo.GetNameUI();
        GenericHelper.FindChildByName(PlayCharacterInfo, "LabelLevel", true).GetComponent<UILabel>().text = "Lv" + roleInfo.Level;
        // These fields are looked up again after every turn and stay null until the first turn
        // completes.
        m_lockLevelButton = GenericHelper.FindChildByName(PlayCharacterInfo, "ButtonLock", true);
        m_goldPicture = GenericHelper.FindChildByName(m_buttonPrepare, "SkillPicture", true);
        m_roleUpgradeTip = GenericHelper.FindChildByName(m_lockLevelButton, "RoleUpgrade", true);
        m_roleUpgradeTip.SetActive(false);
        // This level label sits beside the lock button. When the hero is locked it shows the
        // maximum level, while the info panel keeps the current level.
        UILabel levelLabel = GenericHelper.FindChildByName(m_lockLevelButton.transform.parent.gameObject, "LabelLevel", true).GetComponent<UILabel>();
        UILabel lockButtonLabel = GenericHelper.FindChildByName(m_lockLevelButton, "Label", true).GetComponent<UILabel>();
        // An unlocked hero shows the upgrade button and the left/right prepare controls. A locked
        // hero shows the price and the single prepare button instead.
        if (roleInfo.IsUnLock())
        {
            levelLabel.text = "Lv" + roleInfo.Level;
            lockButtonLabel.text = "升级";
            m_goldPicture.SetActive(false);
            GenericHelper.FindChildByName(m_buttonPrepare, "Sprite", true).SetActive(true);
            m_lockLevelButton.SetActive(true);
            m_prepareLeft.SetActive(true);
            m_prepareRight.SetActive(true);
            m_buttonPrepare.SetActive(false);
        }
        else
        {
            lockButtonLabel.text = "解锁";
            levelLabel.text = "Lv" + roleInfo.GetMaxLevel();
            UISprite priceSprite = GenericHelper.FindChildByName(m_goldPicture, "Sprite", true).GetComponent<UISprite>();
            UILabel priceLabel = GenericHelper.FindChildByName(m_goldPicture, "LabelSkillName", true).GetComponent<UILabel>();
            // The diamond price takes priority; the gold price shows only when the diamond price
            // is 0 or less.
            if (roleInfo.GetPriceDiamond() > 0)
            {
                priceSprite.spriteName = "diamond";
                priceLabel.text = roleInfo.GetPriceDiamond().ToString();
            }
            else
            {
                priceSprite.spriteName = "money";
                priceLabel.text = roleInfo.GetPriceGold().ToString();
            }
            GenericHelper.FindChildByName(m_buttonPrepare, "Sprite", true).SetActive(false);
            m_goldPicture.SetActive(true);
            m_lockLevelButton.SetActive(false);
            m_prepareLeft.SetActive(false);
            m_prepareRight.SetActive(false);
            m_buttonPrepare.SetActive(true);
        }
        // The role is selected whether or not it is unlocked.
        GameDataMng.UserInfo.SelectRole(GameRuntimeData.currentSelectPeople);
    }
	
	
}
