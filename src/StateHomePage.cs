/*
 * The home screen state shows the selected role model, a buy or upgrade panel for the role in
 * GameRuntimeData.currentSelectPeople, badge counts for finished missions and reachable
 * milestones, and a rank list. Init runs its full setup only once per m_start cycle: it wires the
 * buttons, attaches a UICharacterItem to each Player_N child and asks the server for ranks. Later
 * entries only rebuild the rank list from cached or local data. The rank rows come from the server
 * reply, else from the list cached in UserInfo, else from the local Rank(). Reset clears m_start
 * and the character items, so the next OnEnter repeats the full setup.
 */
using UnityEngine;
using System.Collections.Generic;

public class StateHomePage : SceneState
{	
	/// <summary>
	/// Caps the local rank list: Rank() keeps at most SHOW_NUM - 1 other players plus the player's
	/// own row, so 20 rows.
	/// </summary>
	private const int SHOW_NUM	= 20;
	private const int SORT_VOLUME = 100;	
	public GameObject pivot;
	public GameObject root;
	public GameObject m_enterMission;
	public GameObject m_enterPrepare;
	public GameObject m_enterShop;
	public GameObject m_enterSettings;
	public GameObject m_ButtonNotice;

	public GameObject m_buyRole;
	public GameObject m_TouchPanel;
	private GameObject m_roleUpgradeTip;
	private GameObject m_goldPicture;
	public GameObject m_prepareLeft;
	public GameObject m_prepareRight;
	public GameObject m_ButtonRole;
	private SpinWithTouch touch;
	/// <summary>
	/// Set by the first Init and cleared by Reset; while it is true, Init only refills the rank
	/// list.
	/// </summary>
	private bool m_start;
	
	/// <summary>
	/// Scratch value written by MissionFinishNumber on each loop step.
	/// </summary>
	private MissionInfo missionInfo;
	/// <summary>
	/// Index i matches a role index, so Refresh shows the item whose index equals RoleSelected.
	/// </summary>
	private List<UICharacterItem> characters = new List<UICharacterItem>();
	private List<UIRankItem> ranks = new List<UIRankItem>();
	
	public override void OnEnter()
	{
		gameObject.SetActive(true);
		UIStateManager.share.ShowCommon(true);
		// Init must run before Refresh, because the first Init sets touch and fills characters,
		// and Refresh uses both.
		Init();
		Refresh();
		InitCharacterLock();
		ShowMissionFinishNumber();
		ShowMilestoneFinishNumber();
	}
	
	public override void OnLeave()
	{
		gameObject.SetActive(false);
	}
	
	private void Init()
	{
		if(m_start) {
			InitFriendList();
			return;
		}
		m_start = true;
		touch = m_TouchPanel.GetComponent<SpinWithTouch>();
		InitButtonEvent();
		InitCharacter();
		ShowMissionFinishNumber();
		ShowMilestoneFinishNumber();
		// On success each row gets a portrait: the player's own row uses the selected role, and
		// the others get Random.Range(0, 3), the int overload, so 0, 1 or 2. The list is cached in
		// UserInfo so that later entries can reuse it through InitFriendList.
		WebRequest webRequest = WebRequestHelper.GetRanks(GameDataMng.UserInfo.Score, (msg)=>{
				if (Utility.WebSucceed(msg)) {
				Dictionary<int, RankInfo> list = Utility.JsonToObject<Dictionary<int, RankInfo>>(msg["list"]);
foreach (KeyValuePair<int, RankInfo> kv in list) {
        RankInfo rank = kv.Value;
        kv.Value.Portrait = RankInfo.GetImage(rank.IsMe()? GameDataMng.UserInfo.RoleSelected : Random.Range(0, 3));
}
				GameDataMng.UserInfo.SetRankList(list);
				FillRankList(new List<RankInfo>(list.Values));
			} else
				InitFriendList();
		});
		// Both a failed reply and mErrorCallback fall back to InitFriendList, so the list is
		// filled even without a usable server answer.
		webRequest.bForceWait = false;
		webRequest.mErrorCallback = InitFriendList;
	}
	
	/// <summary>
	/// Roles are paired with children named Player_1, Player_2 and so on, in the order userRoles
	/// enumerates. A matching Player_N child is expected for every role.
	/// </summary>
	private void InitCharacter()
	{
		int i = 0;
		foreach (KeyValuePair<int, RoleInfo> kv in GameDataMng.UserInfo.userRoles)
		{
			RoleInfo ri = kv.Value;
			GameObject player = GenericHelper.FindChildByName(pivot, "Player_" + (i + 1) , true);
			UICharacterItem item = player.AddComponent<UICharacterItem>();
			item.Init(ri);
			characters.Add(item);
			i++;
		}
	}
	
	/// <summary>
	/// Rebuilds the panel for currentSelectPeople and is called again after each purchase attempt.
	/// An unlocked role shows its level and m_buyRole, and enables both stage buttons. A locked
	/// role shows its max level and price, and shows m_enterPrepare, which is wired to OnbuyRole,
	/// while the stage buttons are hidden.
	/// </summary>
	private void InitCharacterLock() {
		
		m_ButtonRole = GenericHelper.FindChildByName(gameObject, "ButtonRoleInfor", true);
		
		if (m_ButtonRole != null) {
			UIEventListener.Get(m_ButtonRole).onClick = delegate(GameObject go) {
				UIStateManager.share.ToCharcterUp();
			};
		}
		RoleInfo role = GameDataMng.UserInfo.GetOneRoleInfo(GameRuntimeData.currentSelectPeople);
		GenericHelper.FindChildByName(m_buyRole.transform.parent.gameObject, "LabelName", true).GetComponent<UILabel>().text = role.GetNameUI();
		GenericHelper.FindChildByName(m_buyRole.transform.parent.gameObject, "LabelLevel", true).GetComponent<UILabel>().text = "Lv" + role.Level;
		m_goldPicture = GenericHelper.FindChildByName (m_enterPrepare, "SkillPicture", true);
		UILabel levelLabel = GenericHelper.FindChildByName (m_buyRole.transform.parent.gameObject, "LabelLevel", true).GetComponent<UILabel>();
		UILabel lockButtonLabel = GenericHelper.FindChildByName (m_buyRole, "Label", true).GetComponent<UILabel>();
		m_roleUpgradeTip = GenericHelper.FindChildByName (m_buyRole, "RoleUpgrade", true);
		// The upgrade tip is hidden on every rebuild, whatever the lock state.
		m_roleUpgradeTip.SetActive(false);
		if (role.IsUnLock()) {
			levelLabel.text = "Lv" + role.Level;
			lockButtonLabel.text = "升级";
			m_goldPicture.SetActive(false);
			GenericHelper.FindChildByName (m_enterPrepare, "Sprite", true).SetActive(true);
			m_buyRole.SetActive(true);
			m_enterPrepare.SetActive(false);
			m_prepareLeft.SetActive(true);
			m_prepareRight.SetActive(true);
		} else {
			lockButtonLabel.text = "解锁";
			levelLabel.text = "Lv" + role.GetMaxLevel();
			UISprite priceSprite = GenericHelper.FindChildByName (m_goldPicture, "Sprite", true).GetComponent<UISprite>();
			UILabel priceLabel = GenericHelper.FindChildByName (m_goldPicture, "LabelSkillName", true).GetComponent<UILabel>();
			// A diamond price takes precedence. For example, with a diamond price of 0 and a gold
			// price of 500, the money sprite is shown with "500".
			if (role.GetPriceDiamond() > 0) {
				priceSprite.spriteName = "diamond";
				priceLabel.text = role.GetPriceDiamond().ToString();
			} else {
				priceSprite.spriteName = "money";
				priceLabel.text = role.GetPriceGold().ToString();
			}
			GenericHelper.FindChildByName (m_enterPrepare, "Sprite", true).SetActive(false);
			m_goldPicture.SetActive(true);
			m_buyRole.SetActive(false);
			m_enterPrepare.SetActive(true);
			m_prepareLeft.SetActive(false);
			m_prepareRight.SetActive(false);
		}
	}
	
	/// <summary>
	/// Shows only the character at index RoleSelected and turns the camera to it. It depends on
	/// touch, which only Init sets.
	/// </summary>
	public void Refresh()
	{
		for (int i = 0; i < characters.Count; i++)
			characters[i].Show(i == GameDataMng.UserInfo.RoleSelected);
		touch.TurnCamera(GameDataMng.UserInfo.RoleSelected);
	}
	
	/// <summary>
	/// Uses the cached server list when it has entries; otherwise it builds a local ranking with
	/// Rank().
	/// </summary>
	private void InitFriendList()
	{
		FillRankList(GameDataMng.UserInfo.GetRankList().Count != 0 ? 
			new List<RankInfo>(GameDataMng.UserInfo.GetRankList().Values) : 
			Rank());
	}
	
	/// <summary>
	/// Destroys the previous row objects, skipping any already destroyed through Unity's bool check
	/// on objects. It then clones Template_Item once per entry and asks the UIGrid to lay them out
	/// again.
	/// </summary>
	private void FillRankList(List<RankInfo> rankList)
	{
		GameObject grid = GenericHelper.FindChildByName(gameObject, "Grid", true);
		GameObject template = GenericHelper.FindChildByName(grid, "Template_Item", true);
		foreach (UIRankItem ri in ranks) {
			if (ri)
				Destroy(ri.gameObject);
		}
		ranks.Clear ();
		// The player's row sorts first, and the others follow in ascending Rank. For example,
		// ranks 3, me at 5, and 1 become me(5), 1, 3.
		rankList.Sort (delegate(RankInfo x1, RankInfo x2) {
			if (x1.IsMe() == x2.IsMe())
				return x1.Rank - x2.Rank;
			return x1.IsMe() ? -1 : 1;
		});
		for (int i = 0; i < rankList.Count; i++) {
			GameObject item = NGUITools.AddChild (grid, template);
			item.SetActive (true);
			UIRankItem ri = item.AddComponent<UIRankItem> ();
			ri.Init (rankList [i]);
			ri.parent = this;
			ranks.Add (ri);
		}
		UIGrid g = grid.GetComponent<UIGrid>();
		g.repositionNow = true;
	}

    /// <summary>
    /// Returns the same list that FillRankList clears and refills, not a copy.
    /// </summary>
    public List<UIRankItem> GetRanks()
    {
        return ranks;
    }
	
	/// <summary>
	/// Sorts the ServerInfo.Ranks keys by descending Score. myCurrRank starts at 1 and grows for
	/// each score above the player's. A score equal to the player's counts as below. Rank is
	/// written onto the RankInfo objects held in ServerInfo.Ranks. For example, with scores 900,
	/// 700, 500 and a player score of 600, the rows get ranks 1, 2 and 4, and the player gets 3.
	/// </summary>
	private List<RankInfo> Rank()
	{
		MainManager.ResetRankList();
		List<int> sortedIndices = new List<int>(GameDataMng.ServerInfo.Ranks.Keys);
		sortedIndices.Sort(delegate(int x1, int x2) {
			//降序
			return (-GameDataMng.ServerInfo.Ranks[x1].Score + GameDataMng.ServerInfo.Ranks[x2].Score);
		});
		
		List<RankInfo> rtrn = new List<RankInfo>();
		int myCurrRank = 1;
		for (int i = 0; i < sortedIndices.Count; i++) {
			RankInfo rank = GameDataMng.ServerInfo.Ranks[sortedIndices[i]];
			bool fScoreThanMe = rank.Score > GameDataMng.UserInfo.Score;
			if (fScoreThanMe)
				myCurrRank++;
			// Rows above the player take rank i + 1, and rows at or below take i + 2, leaving a
			// gap for the player. Once the list is full, the loop goes on only to count higher
			// scores. The first score that does not beat the player ends it, because the keys are
			// sorted.
			if (rtrn.Count < SHOW_NUM -1) {
				rank.Rank = i + (fScoreThanMe? 1 : 2);
				rtrn.Add(rank);
			}
			else if (!fScoreThanMe)
				break;
		}
		// The player's own row always goes at index 0, so the result has at most SHOW_NUM rows.
		rtrn.Insert (0, new RankInfo { 
			ID = GameDataMng.UserInfo.ID,
			Rank = myCurrRank,
			NickName = GameDataMng.UserInfo.Account,
			Score = GameDataMng.UserInfo.Score,
			Portrait = RankInfo.GetImage(GameDataMng.UserInfo.RoleSelected)
		});
		return rtrn;
	}
	
	private List<RankInfo> Rank(List<int> list)
	{
		int mRank = GameDataMng.UserInfo.Rank;
		if (mRank >= list.Count)
			mRank = list.Count -1;
		int startSegment = ((mRank - 1) / SORT_VOLUME) * SORT_VOLUME + 1;
		int endSegment = ((mRank - 1) / SORT_VOLUME) * SORT_VOLUME + SORT_VOLUME;
		List<int> sortList = new List<int>();
		for (int i = startSegment; i <= endSegment && i < list.Count; i++) {
			sortList.Add (list[i]);
		}
		
		sortList.Sort(delegate(int x1, int x2) {			//降序
			return (-GameDataMng.ServerInfo.Ranks[x1].Score + GameDataMng.ServerInfo.Ranks[x2].Score);
		});	
		
		for (int i = 0; i < sortList.Count; i++) {
			GameDataMng.UserInfo.Rank = i + startSegment;
			if (GameDataMng.UserInfo.Score > GameDataMng.ServerInfo.Ranks[sortList[i]].Score)
				break;
		}
		if (startSegment > SORT_VOLUME) {
			
			if (GameDataMng.UserInfo.Rank == startSegment) {
				int prevRank =  GameDataMng.UserInfo.Rank - 1;
				if (GameDataMng.ServerInfo.Ranks[list[prevRank]].Score < GameDataMng.UserInfo.Score) {
					GameDataMng.UserInfo.Rank = prevRank;
					return Rank(list);
				}
			}
		}
		
		if (GameDataMng.UserInfo.Rank < list.Count) {
			if (GameDataMng.UserInfo.Rank == endSegment) {
				int nextRank = GameDataMng.UserInfo.Rank + 1;
				if (nextRank < list.Count) {
					if (GameDataMng.ServerInfo.Ranks[list[nextRank]].Score > GameDataMng.UserInfo.Score) {
						GameDataMng.UserInfo.Rank++;
						return Rank(list);
					}	
				}
			}
		
		}
		
		//remove 超出100的数据
		list.RemoveRange(SORT_VOLUME, list.Count - SORT_VOLUME);
		list.Sort(delegate(int x1, int x2) {			//降序
			return (-GameDataMng.ServerInfo.Ranks[x1].Score + GameDataMng.ServerInfo.Ranks[x2].Score);
		});
		
		List<RankInfo> rtrn = new List<RankInfo>();
		for (int i = 1; i < SHOW_NUM; i++) {
			if (i < GameDataMng.UserInfo.Rank) {
				RankInfo rank = new RankInfo(GameDataMng.ServerInfo.Ranks[list[i]]);
				rank.Rank = i;
				rtrn.Add(rank);
			}
			else if (i == GameDataMng.UserInfo.Rank) {
				rtrn.Insert (0, new RankInfo { 
					NickName = GameDataMng.UserInfo.Account,
					Score = GameDataMng.UserInfo.Score,
					Portrait = RankInfo.GetImage(GameDataMng.UserInfo.RoleSelected),
					Rank = GameDataMng.UserInfo.Rank
				});
				RankInfo rank = new RankInfo(GameDataMng.ServerInfo.Ranks[list[i]]);
				rank.Rank = i + 1;
				rtrn.Add(rank);
			}
			else {
				RankInfo rank = new RankInfo(GameDataMng.ServerInfo.Ranks[list[i]]);
				rank.Rank = i + 1;
				rtrn.Add(rank);
			}
		}
		if (rtrn.Count < SHOW_NUM) {
			rtrn.Insert (0, new RankInfo { 
				NickName = GameDataMng.UserInfo.Account,
				Score = GameDataMng.UserInfo.Score,
				Rank = GameDataMng.UserInfo.Rank
			});
		}
		return rtrn;
	}
	
	private void InitButtonEvent()
	{
		GameObject btnLeave = GenericHelper.FindChildByName(gameObject, "Button-Exit", true);
		GameObject btn_milestone = GenericHelper.FindChildByName(gameObject, "Button - Milestone", true);
		UIEventListener.Get(btnLeave).onClick = LogoutCallback;
		UIEventListener.Get(m_enterMission).onClick = OnEnterMission;
		UIEventListener.Get(m_enterShop).onClick = OnEnterShop;
		// m_enterPrepare opens the buy-or-upgrade handler, not a preparation screen.
		UIEventListener.Get(m_enterPrepare).onClick = OnbuyRole;
		UIEventListener.Get(m_ButtonNotice).onClick = OnEnterNotice;
		UIEventListener.Get(m_enterSettings).onClick += OnEnterSettings;
		
		UIEventListener.Get(btn_milestone).onClick = delegate(GameObject go) {
			UIStateManager.share.ToStateMilestone();
		};
		
		// The left button enters finite stages, and the right one enters the endless prepare
		// screen.
		UIEventListener.Get(m_prepareLeft).onClick = OnEnterStage;
		UIEventListener.Get(m_prepareRight).onClick = OnEnterPrepareEndless;
		PlayerGuideMain.share.InitData(m_prepareRight.transform , m_prepareRight.transform, GuideManager.GuideType.FirstBattlePrepareFight, null, false);
	}

	private void OnEnterMission(GameObject go)
	{
		UIStateManager.share.ToStateMission();
	}
	
	private void OnEnterShop(GameObject go)
	{
		UIStateManager.share.ToStateShop();
	}
	
	private void OnEnterStage(GameObject go)
	{
		// StageMode is set before the state change so that the next screen can read it.
		GameDataMng.UserInfo.StageMode = StageModeType.Finite;
		UIStateManager.share.ToStateStage();
	}
	
	private void OnEnterPrepareEndless(GameObject go) {
		GameDataMng.UserInfo.StageMode = StageModeType.Infinite;
		UIStateManager.share.ToStatePrepare();
	}
	
	private void OnEnterCharacter(GameObject go) {
		UIStateManager.share.ToStateCharacter();
	}
	
	private void OnEnterNotice(GameObject go)
	{
		UIStateManager.share.ToStateNotice();
	}
	
	private void OnEnterSettings(GameObject go)
	{
		UIStateManager.share.ToStateSetting();
	}
	
	private void OnMyEquipment(GameObject go) {
	}
	
	private void LogoutCallback(GameObject go) {
		// User data is saved before UIStateManager is reset and the account screen is shown.
		GameDataMng.UserInfo.Save();
		UIStateManager.share.Reset();
		UIStateManager.share.ToStateAccount();
	}
	
	private void OnLeveRole(GameObject go) {
		UIStateManager.share.ToStateRoleUpgrade();
	}
	
	
	
	/// <summary>
	/// Sets the mission badge to the count, then hides both the label and the Message object when
	/// the count is zero.
	/// </summary>
	private void ShowMissionFinishNumber()
	{
		int count = MissionFinishNumber();
		GenericHelper.FindChildByName(m_enterMission, "LabelMessage", true).SetActive(true);
		GenericHelper.FindChildByName(m_enterMission, "Message", true).SetActive(true);
		GenericHelper.FindChildByName(m_enterMission, "LabelMessage", true).GetComponent<UILabel>().text = count.ToString();
		if (count == 0) {
			GenericHelper.FindChildByName(m_enterMission, "LabelMessage", true).SetActive(false);
			GenericHelper.FindChildByName(m_enterMission, "Message", true).SetActive(false);
		}
	}
	
	/// <summary>
	/// Counts missions whose Completion has reached GetTarget, looking each one up again by its ID.
	/// </summary>
	private int MissionFinishNumber()
	{
		int cont = 0;
		foreach (KeyValuePair<int, MissionInfo> kv in GameDataMng.UserInfo.userMissions)
		{
			missionInfo = GameDataMng.UserInfo.GetMissionInfo(kv.Value.ID);
			if(missionInfo.Completion >= missionInfo.GetTarget())
			{
				cont ++;
			}
		}
		return cont;
	}
	
	
	/// <summary>
	/// Shows the milestone badge with the count and hides it when the count is zero, in the same
	/// way as the mission badge.
	/// </summary>
	private void ShowMilestoneFinishNumber()
	{
		GameObject btn_milestone = GenericHelper.FindChildByName(gameObject, "Button - Milestone", true);
		GenericHelper.FindChildByName(btn_milestone, "LabelMessage", true).SetActive(true);
		GenericHelper.FindChildByName(btn_milestone, "Message", true).SetActive(true);
		GenericHelper.FindChildByName(btn_milestone, "LabelMessage", true).GetComponent<UILabel>().text = MilestoneFinishNumber().ToString();
		if (MilestoneFinishNumber() == 0) {
			GenericHelper.FindChildByName(btn_milestone, "LabelMessage", true).SetActive(false);
			GenericHelper.FindChildByName(btn_milestone, "Message", true).SetActive(false);
		}
	}
	
	/// <summary>
	/// Counts milestones whose condition1 is met by Mileages and whose id is not yet a key in
	/// MileageList.
	/// </summary>
	private int MilestoneFinishNumber()
	{
		int ret = 0;
		foreach (KeyValuePair<int, MilestoneConfig> kv in Database.instance.milestoneConfigDB.MilestoneConfigData)
		{
			MilestoneConfig config = Database.instance.milestoneConfigDB.GetMilestoneConfig(kv.Value.id);
			if(GameDataMng.UserInfo.Mileages >= config.condition1 && !GameDataMng.UserInfo.MileageList.ContainsKey(config.id))
			{	
				ret ++;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Buys or upgrades the role in currentSelectPeople. A diamond purchase goes through the
	/// server. A gold purchase is settled locally through UseGold and AddCharacter, with no
	/// request. When the balance is too low, ToStateCharge is called with a currency-specific
	/// argument.
	/// </summary>
	private void OnbuyRole(GameObject go) {
		int current = GameRuntimeData.currentSelectPeople;
		RoleInfo playOne = GameDataMng.UserInfo.GetOneRoleInfo(current);
		// Only a locked role (IsLock == 1) can be bought; an unlocked one goes to the upgrade screen
		// instead.
		if (playOne.IsLock == 1) {
			if (playOne.GetPriceDiamond() > 0) {
				if (GameDataMng.UserInfo.Diamond >= playOne.GetPriceDiamond()) {
					// The lock icon and label change before the server replies, and are restored
					// if the purchase fails.
					GameObject player = GenericHelper.FindChildByName(transform.parent.gameObject, "Player_" + (current + 1) , true);
					GenericHelper.FindChildByName(player, "locked", true).SetActive(false);
					
					GenericHelper.FindChildByName (m_buyRole, "Label", true).GetComponent<UILabel>().text = "升级";
					
					WebRequestHelper.RoleBuy(playOne.ID, playOne.GetPriceDiamond(), delegate(LitJson.JsonData msg) {
						if (Utility.WebSucceed(msg)) {
							GameDataMng.UserInfo.AddCharacter(playOne);					
							// The bought role starts at level 1, and InitCharacterLock then
							// redraws the panel in its unlocked form.
							playOne.Level = 1;
						 	UIStateManager.share.ShowCommon (true);
							InitCharacterLock();
					    } else {
						    int ret = Utility.GetWebError(msg);
					        Debug.Log("error = " + ret);
					        GenericHelper.FindChildByName(player, "locked", true).SetActive(true);
					        InitCharacterLock();
					        if (ret == (int)WebError.NotEnoughDiamond) {
								Utility.NotEnoughDiamond(gameObject);
							}
						}
					});
				} else {
					UIStateManager.share.ToStateCharge(2);
				}
			} else {
				if (GameDataMng.UserInfo.Gold >= playOne.GetPriceGold()) {
					GameObject player = GenericHelper.FindChildByName(transform.parent.gameObject, "Player_" + (current + 1) , true);
					GenericHelper.FindChildByName(player, "locked", true).SetActive(false);
					GenericHelper.FindChildByName (m_buyRole, "Label", true).GetComponent<UILabel>().text = "升级";
					GameDataMng.UserInfo.UseGold(playOne.GetPriceGold());
					GameDataMng.UserInfo.AddCharacter(playOne);					
					playOne.Level = 1;
				 	UIStateManager.share.ShowCommon (true);
					InitCharacterLock();
				} else {
					UIStateManager.share.ToStateCharge(1);
				}
			}
		} else {
		// An unlocked role hides the buy button and goes to the character upgrade screen.
		m_enterPrepare.SetActive(false);
		UIStateManager.share.ToCharcterUp();
		}
	}
	
	/// <summary>
	/// Clearing m_start makes the next OnEnter rerun the full Init. The list is emptied so that
	/// InitCharacter can add fresh UICharacterItem components. Destroyed items are skipped.
	/// </summary>
	public void Reset()
	{
		m_start = false;
		foreach (UICharacterItem uc in characters) {
			if (uc)
				uc.Clear ();
		}
		characters.Clear ();
	}
}
