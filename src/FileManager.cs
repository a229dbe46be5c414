using UnityEngine;

/// <summary>
/// 文件状态 0为文件未修改，1为新文件，2为旧文件，3为被删除了的文件 (FileInfo.State)
/// </summary>
public enum FileState
{
	New = 1,
	Old = 2,
	Removed = 3,
}

/// <summary>
/// How an index entry is updated (FileInfo.UpdateType, stored as one byte).
/// </summary>
public enum UpdateType
{
}

/// <summary>
/// Resource and config download manager (versions of FileIndex/FileInfo). This build ships its
/// tables with the game (Resources/gcs), so there is no download server: the version check and the
/// data update do nothing.
/// </summary>
public class FileManager
{
	private static FileManager mInst;

	public static FileManager Get()
	{
		if (mInst == null)
		{
			mInst = new FileManager();
		}
		return mInst;
	}

	public void GetVersion()
	{
		Debug.Log("FileManager.GetVersion: data ships with the game, nothing to download");
	}

	public void UpdateData(int id, int amount)
	{
	}
}
