/*
 * Builds and positions a tutorial overlay. It uses an arrow prefab carrying a text label and, for
 * maskKind 1, a square mask; each is loaded from Resources on first use and reused afterwards.
 * GuidePlayerStep places them relative to the target transform, then reparents them under
 * parentTF. It also puts GuideManager.Share.OnClick ahead of the target's existing click handler.
 * OnLeave destroys both objects, so the next GuidePlayerStep creates them again.
 */
using UnityEngine;
using System.Collections;

public class PlayerGuide : MonoBehaviour {
	
	public int id;
	
	private GameObject mRoot;
	
	private GameObject arrowObj;

	private GameObject SquMaskObj;

	public GameObject clickobj;

	void CreateUI()
	{
		var arrowPrefab = Resources.Load<GameObject>("UI/Prefab/GuideArrow");
		arrowObj = Instantiate(arrowPrefab) as GameObject;
	}
	
	/// <summary>
	/// 指引玩家的某一步操作，需要显示指引界面
	/// 指引文字、指引按钮、指引选中框等
	/// </summary>
	/// <param name="onClickEventTF">触发指引消失的事件触发，如点击按钮</param>
	/// <param name="PositionVect">指引箭头坐标</param>
	/// <param name="guideContentStr">指引文本</param>
	public void GuidePlayerStep(GameObject _mRoot, string guideContentStr,Transform parentTF, Transform onClickEventTF, 
	                                  Vector3 PositionVect, Vector3 RotateVect, Vector3 dialogPostion, Vector3 dialogScale, 
	                                  Vector3 maskPosition, Vector3 maskScale, 
	                                  bool needFullBtn = false, float yPosition = 0,int maskKind = 1,System.Action callback=null)
	{
		mRoot = _mRoot;//UI Root

		if (arrowObj == null) {
			CreateUI();		//global UI root
		}
		if (arrowObj != null)
			arrowObj.SetActive (true);

		var uipanel = arrowObj.GetComponent<UIPanel> ();
		uipanel.enabled = true;

		mRoot.SetActive (true);
		
		//加载隐藏的UI根节点下
		
		arrowObj.transform.parent = onClickEventTF;
		arrowObj.transform.localPosition = PositionVect;
		arrowObj.transform.eulerAngles = RotateVect;
		arrowObj.transform.localScale = new Vector3(1f,1f,1f);
		arrowObj.transform.parent = parentTF;

		// Only maskKind 1 places the mask. Other kinds leave any earlier mask where it was.
		if (maskKind == 1) {

			if (SquMaskObj == null) {

				//选中框
				var maskPrefab = Resources.Load<GameObject>("UI/Prefab/GuideMask");
				SquMaskObj = Instantiate (maskPrefab) as GameObject;
			}
			SquMaskObj.transform.parent = onClickEventTF;
			SquMaskObj.transform.localPosition = maskPosition;
			SquMaskObj.transform.localScale = maskScale;
			SquMaskObj.SetActive (true);
			SquMaskObj.transform.parent = parentTF;
		}

		//指引内容，有时候只有指引按钮，没有指引文字
		ShowGuideContent(guideContentStr);
		
		//给触发引导消息的按钮透明区域加上触摸事件
		GameObject go = onClickEventTF.gameObject;
		// The existing handler is saved and re-added after GuideManager's, so the guide's click
		// runs first and the original still fires.
		UIEventListener.VoidDelegate del = UIEventListener.Get(go).onClick;
		UIEventListener.Get(go).onClick = GuideManager.Share.OnClick;
		UIEventListener.Get(go).onClick += del;

		if (callback != null) {
			// The callback runs 1.5 seconds later on this component's coroutine.
			StartCoroutine (SelfDestroy (callback));
		}
	}

	IEnumerator SelfDestroy(System.Action ac){

		yield return new WaitForSeconds (1.5f);
		ac.Invoke();

	}
	
	/// <summary>
	/// Shows the view.
	/// </summary>
	public void ShowView()
	{
		// Needs a prior GuidePlayerStep, which creates the arrow and sets mRoot.
		arrowObj.SetActive(true);
		if (SquMaskObj != null)
			SquMaskObj.SetActive (true);
		mRoot.SetActive(true);
	}

	/// <summary>
	/// Shows the guide content.
	/// </summary>
	/// <param name="contentStr">Content string.</param>
	void ShowGuideContent(string contentStr)
	{
		UILabel label = null;
		if (arrowObj != null)
		{
			label = arrowObj.GetComponentInChildren<UILabel>();
		}
		
		if (label != null)
		{
			label.text = contentStr;
		}
	}

	public void OnLeave()
	{
		if(arrowObj != null)
			Destroy(arrowObj);
		if (SquMaskObj != null)
			Destroy (SquMaskObj);
	}

	/// <summary>
	/// 适当的缩放大小
	/// </summary>
	public void SetArrowSize(int size)
	{
		if(arrowObj !=null)
			arrowObj.transform.localScale = new Vector3(size,size);
	}

	/// <summary>
	/// Ses the square mask position.
	/// </summary>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	public void SetSquMaskPos(float x, float y)
	{
		if(SquMaskObj != null)
			SquMaskObj.transform.localPosition = new Vector3(x,y,0f);
	}
}
