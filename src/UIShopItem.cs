/*
 * Closes the root panel when its ButtonConfirm child is clicked.
 */
using UnityEngine;

public class UIShopItem : MonoBehaviour {

    public GameObject root;
    GameObject buttonConfirm;
    void Start () {
        buttonConfirm = GenericHelper.FindChildByName(root, "ButtonConfirm", true);
        UIEventListener.Get(buttonConfirm).onClick = OnConfirm;
    }
	
	void Update () {
	
	}
    void OnConfirm(GameObject go) {
        root.SetActive(false);
    }
}
