/*
 * Displays one row of a ranking list. Start caches the child widgets once and Init can run it
 * early. Init shows the portrait, name, rank and score, and picks the flag sprite, flag alpha and
 * medal from the rank and whether the entry is the player's own. Selection shows the highlight on
 * one row and hides it on the others from the owner's list.
 */
using UnityEngine;

public class UIRankItem : MonoBehaviour {
    public StateHomePage parent = null;
    private RankInfo rankInfo;
    private UISprite portrait;
    private UISprite medal;
    private UILabel nickname;
    private UILabel score;
    private UILabel rank;
    private GameObject flag;
    private GameObject selectOne;
    private bool m_start = false;
    /// <summary>
    /// Guarded by m_start because Init calls it and Unity calls it again later.
    /// </summary>
    void Start() {
        if (m_start) {
            return;
        }
        m_start = true;
        GameObject sprite = GenericHelper.FindChildByName(gameObject, "Medal", true);
        GameObject nicknameObj = GenericHelper.FindChildByName(gameObject, "Name", true);
        GameObject rankObj = GenericHelper.FindChildByName(gameObject, "PeopleNo", true);
        flag = GenericHelper.FindChildByName(rankObj, "Sprite", true);
        GameObject scoreObj = GenericHelper.FindChildByName(gameObject, "Number", true);
        GameObject picture = GenericHelper.FindChildByName(gameObject, "NumberPicture", true);
        selectOne = GenericHelper.FindChildByName(gameObject, "Numberselect", true);
        portrait = sprite.GetComponent<UISprite>();
        nickname = nicknameObj.GetComponent<UILabel>();
        rank = rankObj.GetComponent<UILabel>();
        score = scoreObj.GetComponent<UILabel>();
        medal = picture.GetComponent<UISprite>();
        selectOne.SetActive(false);
        flag.GetComponent<UISprite>().spriteName = "Number3";
        flag.SetActive(true);
    }

    public void Init(RankInfo rankinfo) {
        Start();        
        rankInfo = rankinfo;
        portrait.spriteName = rankInfo.Portrait;
        nickname.text = rankInfo.NickName;
        rank.text = rankInfo.Rank.ToString();
        score.text = rankInfo.Score.ToString();
        // The player's own row gets Number2; a top-three rank set just below replaces it with
        // Number1.
        if (rankInfo.IsMe()) {
            flag.GetComponent<UISprite>().spriteName = "Number2";
        }
        if (rankInfo.Rank == 1) {
            medal.spriteName = "GoldMedal";
            flag.GetComponent<UISprite>().spriteName = "Number1";
        }
        else if (rankInfo.Rank == 2) {
            flag.GetComponent<UISprite>().spriteName = "Number1";
            // Rank 2 dims the flag to 155/255, about 0.61, and rank 3 to 90/255, about 0.35.
            flag.GetComponent<UISprite>().alpha = 155 / 255f;
            medal.spriteName = "SilverMedal";
        }
        else if (rankInfo.Rank == 3) { 
            flag.GetComponent<UISprite>().spriteName = "Number1";
            flag.GetComponent<UISprite>().alpha = 90/255f;
            medal.spriteName = "BronzeMedal";
        }
        else {
            medal.spriteName = string.Empty;
        }
    }

    void OnSelect1(GameObject go) {        
        selectOne.SetActive(true);
        // Turns on this row's highlight and turns off every other row returned by the owner.
        foreach (UIRankItem one in parent.GetRanks()) {
            one.SetChooseCurrent(one == this);
        }
    }

    public void SetChooseCurrent(bool enable) {
        selectOne.SetActive(enable);
    }
}
