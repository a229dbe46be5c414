/*
 * Offers one-time charge skill buttons at the start of a run and removes itself after 4 seconds.
 * When the player first reaches the Running status, ActiveUI records the start time and shows a
 * button for each charge item the user owns, unless a guide is active or the stage mode is Finite.
 * Each frame UpdateState fills the button's "Block" sprite with elapsed time over 4 seconds and
 * hides the button at 100 percent. Pressing a button uses the item and sends "OnSkill" to the
 * player.
 */
using UnityEngine;

class FirstCharge : MonoBehaviour
{
    public GameObject shortCharge;
    public GameObject longCharge;

    /// <summary>
    /// Accumulates only after m_start is set, so the 4-second lifetime starts when ActiveUI first
    /// runs.
    /// </summary>
    private float countdown;
    private bool m_start;
    private float starttime;
    private void ActiveUI()
    {
        if (m_start)
        {
            return;
        }
        // Set before the guide and stage-mode checks, so the countdown and self-destroy still run
        // when no buttons are shown.
        m_start = true;
        starttime = Time.time;
        if (GuideManager.Share.IsGuiding)
        {
            return;
        }

        if (GameDataMng.UserInfo.StageMode == StageModeType.Finite)
        {
            return;
        }

        if (GameDataMng.UserInfo.GetItemNum(SkillDB.SkillEnum.Skill_ChargeShort) > 0)
        {
            shortCharge.SetActive(true);
            UIEventListener.Get(shortCharge).onClick = OnChargeShort;
        }
        if (GameDataMng.UserInfo.GetItemNum(SkillDB.SkillEnum.Skill_ChargeLong) > 0)
        {
            longCharge.SetActive(true);
            UIEventListener.Get(longCharge).onClick = OnChargeLong;
        }
        // When only one button is visible, its x is set to 0 so that it sits centered instead of
        // at its paired position.
        if (!longCharge.activeSelf)
        {
            Vector3 sc = shortCharge.transform.localPosition;
            sc.x = 0;
            shortCharge.transform.localPosition = sc;
        }
        if (!shortCharge.activeSelf)
        {
            Vector3 lc = longCharge.transform.localPosition;
            lc.x = 0;
            longCharge.transform.localPosition = lc;
        }
    }

    private void OnChargeShort(GameObject go)
    {
        GameDataMng.UserInfo.UseItem(SkillDB.SkillEnum.Skill_ChargeShort);
        ShootManager.instance.playerGameObject.SendMessage("OnSkill", SkillDB.SkillEnum.Skill_ChargeShort, SendMessageOptions.DontRequireReceiver);
        // Both buttons are hidden but the object remains until the countdown destroys it; the long
        // charge instead destroys it at once.
        shortCharge.SetActive(false);
        longCharge.SetActive(false);
        
    }

    private void OnChargeLong(GameObject go)
    {
        GameDataMng.UserInfo.UseItem(SkillDB.SkillEnum.Skill_ChargeLong);
        ShootManager.instance.playerGameObject.SendMessage("OnSkill", SkillDB.SkillEnum.Skill_ChargeLong, SendMessageOptions.DontRequireReceiver);

        Destroy(gameObject);
    }

    void Update()
    {
        if (ShootManager.instance.playerScript.status == PlayerShoot.PlayerStatus.Running)
        {
            ActiveUI();
        }
        // Unity's boolean test on the object skips buttons whose GameObject has been destroyed.
        if (longCharge)
        {
            UpdateState(longCharge, starttime, 4);
        }
        if (shortCharge)
        {
            UpdateState(shortCharge, starttime, 4);
        }
        if (!m_start)
        {
            return;
        }
        countdown += Time.deltaTime;
        if (countdown > 4f)
        {
            Destroy(gameObject);
        }
    }

    private void UpdateState(GameObject button, float startTime, float defaultTime)
    {
        // Example: 2 seconds after starttime with defaultTime 4, percent is 0.5, so the sprite is
        // half filled; before ActiveUI runs starttime is 0 and the ratio uses Time.time itself.
        float percent = (Time.time - startTime) / defaultTime;

        GameObject block = GenericHelper.FindChildByName(button, "Block", true);

        UISprite uis = block.GetComponent<UISprite>();
        if (null != uis)
        {
            uis.fillAmount = percent;
        }

        if (percent >= 1)
        {
            button.SetActive(false);
        }
    }
}
