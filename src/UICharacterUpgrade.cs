/*
 * Wires the return button under root so that clicking it hides root and reactivates preScene, both
 * set from outside.
 */
using UnityEngine;

public class UICharacterUpgrade : MonoBehaviour
{
	public GameObject root;
	public GameObject preScene;

	private GameObject buttonReturn;
	// Use this for initialization
	void Start ()
	{
		Init();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	private void Init()
	{
		buttonReturn = GenericHelper.FindChildByName(root, "Button - Return", true);

		UIEventListener.Get(buttonReturn).onClick = OnReturnCharacter;
	}
	private void OnReturnCharacter(GameObject go)
	{
		root.SetActive(false);
		preScene.SetActive(true);
	}
}
