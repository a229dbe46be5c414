/*
 * Destroys its own GameObject once the attached TweenAlpha finishes, so a faded object removes
 * itself.
 */
using UnityEngine;

public class GSScoreDestroy : MonoBehaviour {

	// Use this for initialization
	TweenAlpha scoreTween;
	void Start () {
		scoreTween = GetComponent<TweenAlpha>();

		scoreTween.SetOnFinished(TweenFinish);
	}

	void Update () {

	}

	void TweenFinish(){
		DestroyObject(gameObject);
	}
}
