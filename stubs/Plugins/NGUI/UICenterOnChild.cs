// Stand-in for NGUI 3.x UICenterOnChild: on a scroll view's grid; after a drag it picks the child nearest the view's centre (centeredObject) and snaps to it.
using System;
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	[NonSerialized] GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void Start() { Recenter(); }

	public void Recenter()
	{
		UIScrollView sv = null;
		for (Transform t = transform; t != null && sv == null; t = t.parent) sv = t.GetComponent<UIScrollView>();
		Transform frame = sv != null ? sv.transform : transform;
		Vector2 centre = sv != null ? new Vector2(-sv.contentOffset.x, -sv.contentOffset.y) : new Vector2(0f, 0f);

		Transform best = null;
		Vector3 bestPos = Vector3.zero;
		float bestDist = float.MaxValue;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeInHierarchy) continue;
			Vector3 p = frame.InverseTransformPoint(child.position);
			float dx = p.x - centre.x, dy = p.y - centre.y, d = dx * dx + dy * dy;
			if (d < bestDist) { bestDist = d; best = child; bestPos = p; }
		}
		mCenteredObject = best != null ? best.gameObject : null;
		if (best != null && sv != null) sv.contentOffset = new Vector2(-bestPos.x, -bestPos.y);
	}
}
