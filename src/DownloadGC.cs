/*
 * Every frame, calls FileManager's UpdateData with the fixed values 100001 and 1000.
 */
using UnityEngine;

class DownloadGC : MonoBehaviour
{
	void Update()
	{
		int downloadId = 100001;
		int gcAmount = 1000;
		FileManager.Get().UpdateData(downloadId, gcAmount);
	}
}
