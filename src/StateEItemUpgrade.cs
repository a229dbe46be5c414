/*
 * Equipment upgrade screen for the weapon picked in GameRuntimeData.currentselectEquipment. Start
 * runs once to find and wire the return and upgrade buttons under root; Init runs on every entry
 * to show the weapon's icon and name sprite, hide the six grade groups and write the first
 * property's old value.
 */
using UnityEngine;
using LitJson;

public class StateEItemUpgrade : SceneState {
    /// <summary>
    /// Must be assigned before the first OnEnter, since every lookup searches under it.
    /// </summary>
    public GameObject root;

    const string buttonNameUpgrade = "Button - Upgrade";

    private PlayerWeaponData pwd;
    private WeaponUpgradeStage wl;
    GameObject buttonUpgrade;
    GameObject buttonReturn;
    
    bool m_start = false;

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        Start();
        Init();
    }

    public override void OnLeave() { 
        gameObject.SetActive(false);
        
    }

    void Start()
    {
        if (m_start)
            return;
        m_start = true;

        buttonReturn = GenericHelper.FindChildByName(root, "Button - Return", true);
        buttonUpgrade = GenericHelper.FindChildByName(root, buttonNameUpgrade, true);

        UIEventListener.Get(buttonUpgrade).onClick = OnButtonUpgrade;
        UIEventListener.Get(buttonReturn).onClick = OnReturn;
    }

    /// <summary>
    /// The name sprite is the picture name with "name" appended.
    /// </summary>
    void Init() {
        WeaponData data = GameRuntimeData.GetPlayerWeapon(GameRuntimeData.currentselectEquipment);
        GameObject Equ = GenericHelper.FindChildByName(root, "Item", true);
        GameObject spritepic = GenericHelper.FindChildByName(Equ, "Icon", true);
        spritepic.GetComponent<UISprite>().spriteName = data.picture;

        GameObject spritename = GenericHelper.FindChildByName(Equ, "Spritename", true);
        spritename.GetComponent<UISprite>().spriteName = data.picture + "name";

        GenericHelper.FindChildByName(Equ, "GroupA", true).SetActive(false);
        GenericHelper.FindChildByName(Equ, "GroupB", true).SetActive(false);
        GenericHelper.FindChildByName(Equ, "GroupC", true).SetActive(false);
        GenericHelper.FindChildByName(Equ, "GroupS", true).SetActive(false);
        GenericHelper.FindChildByName(Equ, "GroupSS", true).SetActive(false);
        GenericHelper.FindChildByName(Equ, "GroupSSS", true).SetActive(false);

        GameObject prop1 = GenericHelper.FindChildByName(Equ, "Prop1", true);
        GameObject labelPropOld = GenericHelper.FindChildByName(prop1, "PropOld", true);
        // With these starting values level is 0, the else branch leaves ind at 0, and the label
        // reads C0.
        string GradeLevel = "C";
        int indexlook = 0;
        int level = 0;
        int ind;
        if (level > 10)
        {
            ind = 1;
            level = ind;
        }
        else
        {
            ind = level;
        }
        level = ind;
        labelPropOld.GetComponent<UILabel>().text = GradeLevel + indexlook;
    }

    /// <summary>
    /// Fills one property row: the old label shows Value with two decimals, the new one Value plus
    /// perValue, e.g. 1.5 and 0.25 give 1.50 and 1.75, or the word Max when newGrade is Max.
    /// </summary>
    void SetPropItem(GameObject item, string newGrade, string propName, string propUI, float Value, float perValue)
    {
        GameObject itemProp = GenericHelper.FindChildByName(item, propUI, true);
        GameObject labelName = GenericHelper.FindChildByName(itemProp, "PropName", true);
        labelName.GetComponent<UILabel>().text = propName;

        GameObject labelNew = GenericHelper.FindChildByName(itemProp, "PropNew", true);
        GameObject labelOld = GenericHelper.FindChildByName(itemProp, "PropOld", true);
        labelOld.GetComponent<UILabel>().text = string.Format("{0:F2}", Value);
        
        if(newGrade == "Max") {
            labelNew.GetComponent<UILabel>().text = newGrade;
        } else {
            labelNew.GetComponent<UILabel>().text = string.Format("{0:F2}",  Value + perValue);
        }
    }

    /// <summary>
    /// Maps grade ids 1 to 6 onto C, B, A, S, SS and SSS, 7 onto Max, and anything else onto C. The
    /// maxId + 1 test runs first, so with maxId 3 a gradeId of 4 returns Max rather than S.
    /// </summary>
    string  SetGrade(int gradeId, int maxId) {
        if (gradeId == maxId + 1) {
            return "Max";
        }

        string GradeLevel = null;
        switch (gradeId) {
            case 1:
                GradeLevel = "C" ;
                break;
            case 2:
                GradeLevel = "B" ;
                break;
            case 3:
                GradeLevel = "A" ;
                break;
            case 4:
                GradeLevel = "S" ;
                break;
            case 5:
                GradeLevel = "SS" ;
                break;
            case 6:
                GradeLevel = "SSS" ;
                break;
            case 7:
                GradeLevel = "Max" ;
                break;
            default:
                GradeLevel = "C" ;
                break;
        }
        return GradeLevel;
    }

    void OnButtonUpgrade(GameObject go) {

    }
	
	void OnReturn(GameObject go) {
		mStateParent.ToStateLast ();
	}

    WeaponUpgradeStage GetWeaponLevel(WeaponUpgradeConfig wuc, int level)
    {
        return null;
    }

}
