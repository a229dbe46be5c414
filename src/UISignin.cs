/*
 * Handles the sign-in reward button by hiding the sign-in and loading objects and showing the
 * notice object.
 */
using UnityEngine;

public class UISignin : MonoBehaviour {
    public GameObject buttonGet;
    public GameObject signinScene;
    public GameObject loadingScene;
    public GameObject noticeScene;
    void Start () {
        UIEventListener.Get(buttonGet).onClick = OnGetReward;

    }
	
	void Update () {
	
	}
    void OnGetReward(GameObject go) {
        Debug.Log("button");
        signinScene.SetActive(false);
        loadingScene.SetActive(false);
        noticeScene.SetActive(true);
    }
}
