/*
 * Shows a confirmation dialog by reusing a shared "Panel - Confirm" object found by searching
 * upward from a parent. Create only records the data and callback; Start fills in the labels and
 * buttons. Either button hides the panel, passes OK or Cancel to the callback and destroys the
 * helper object.
 */
using System;
using UnityEngine;

public class UIMessageBox : MonoBehaviour {

    public GameObject root;
    GameObject buttonConfirm;
    GameObject buttonCancel;
    GameObject labelContent;
    public MessageBoxData mdata;
    public Action<int> mcallback;
    /// <summary>
    /// The search starts at parent itself and walks up toward the scene root, stopping at the first
    /// ancestor that contains the panel; if none does, root stays null.
    /// </summary>
    public static UIMessageBox Create(GameObject parent, MessageBoxData data, Action<int> callback) {
        GameObject go = new GameObject();
        go.name = "MessageBox";
        UIMessageBox box = go.AddComponent<UIMessageBox>();
        Transform trans = parent.transform;
        do {
            box.root = GenericHelper.FindChildByName(trans.gameObject, "Panel - Confirm", true);
            trans = trans.parent;
        } while (box.root == null && trans != null);

        box.mdata = data;
        box.mcallback = callback;
        return box;
    }

	void Start () {
        buttonConfirm = GenericHelper.FindChildByName(root, "Button - Confirm", true);
        buttonCancel = GenericHelper.FindChildByName(root, "Button - Cancel", true);
        labelContent = GenericHelper.FindChildByName(root, "Label - Confirm", true);
        root.SetActive(true);
        labelContent.GetComponent<UILabel>().text = mdata.body;
        buttonConfirm.GetComponentInChildren<UILabel>().text = mdata.OKString;
        buttonCancel.GetComponentInChildren<UILabel>().text = mdata.NoString;
        // Saves the confirm button's world position before single mode moves it, so OnConfirm can
        // put it back.
        buttonFistPosition = buttonConfirm.transform.position;
        UIEventListener.Get(buttonConfirm).onClick = OnConfirm;
        UIEventListener.Get(buttonCancel).onClick = OnCancel;
        // Single mode centers the confirm button horizontally and hides cancel.
        if (mdata != null && mdata.Single) {
            Vector3 pos = buttonConfirm.transform.localPosition;
            pos.x = 0;
            buttonConfirm.transform.localPosition = pos;
            buttonCancel.SetActive(false);
        }
	}

    Vector3 buttonFistPosition;
    int eventid = MessageBoxData.OK;
    void OnConfirm(GameObject go) {
        eventid = MessageBoxData.OK;
        // The panel is shared by later boxes, so confirm shows cancel again and restores the
        // button position before closing.
        buttonCancel.SetActive(true);
        root.SetActive(false);
        buttonConfirm.transform.position = buttonFistPosition;
        if (mcallback != null) {
            mcallback(eventid);
        }
        DestroyMe();
    }
    void OnCancel(GameObject go) {
        eventid = MessageBoxData.Cancel;
        root.SetActive(false);
        if (mcallback != null) {
            mcallback(eventid);
        }
        DestroyMe();
    }

    void DestroyMe() {
        Destroy(gameObject);
    }
}

/// <summary>
/// Settings for one message box; Cancel (0) and OK (1) are the values passed to the callback.
/// </summary>
public class MessageBoxData {
    public const int Cancel = 0;
    public const int OK = 1;
    public string body = string.Empty;
    public string OKString = "确定";
    public string NoString = "取消";
    public bool Single = false;
}
