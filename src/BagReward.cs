using System.Collections.Generic;

/// <summary>
/// A bag of rewards, item id -> count (ids as in UserInfo.AddItem: 1 gold, 2 diamond, 3 energy,
/// 10 and up bag items).
/// </summary>
public class BagReward
{
	public Dictionary<int, int> Items = new Dictionary<int, int>();

	public BagReward()
	{
	}

	public void AddItem(int itemId, int num)
	{
		int count;
		Items.TryGetValue(itemId, out count);
		Items[itemId] = count + num;
	}

	/// <summary>
	/// Adds every item of another bag; a null bag (a card drawn without an item) adds nothing.
	/// </summary>
	public void AddReward(BagReward other)
	{
		if (other == null)
		{
			return;
		}
		foreach (KeyValuePair<int, int> item in other.Items)
		{
			AddItem(item.Key, item.Value);
		}
	}

	/// <summary>
	/// Diamonds in the bag (item 2): the amount the server adds for a draw.
	/// </summary>
	public int GetDiamond()
	{
		int count;
		Items.TryGetValue((int)ItemConfig.ItemID.Diamond, out count);
		return count;
	}

	/// <summary>
	/// The bag as text, e.g. "金币x100 钻石x2", names from ItemConfig.
	/// </summary>
	public string GetReward()
	{
		List<string> parts = new List<string>();
		foreach (KeyValuePair<int, int> item in Items)
		{
			ItemConfig config = GameDataMng.GameInfo.FindItem(item.Key);
			string name = config != null ? config.Name : item.Key.ToString();
			parts.Add(name + "x" + item.Value);
		}
		return string.Join(" ", parts.ToArray());
	}
}
