/*
 * Counts m_liveTime down every frame and, when it reaches zero, destroys the explosion object
 * after first detaching its legacy particle emitters.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    public float m_liveTime;

    private Transform myTransform;
	// Use this for initialization
	void Start ()
    {
        myTransform = transform;
	}
	
	// Update is called once per frame
	void Update () 
    {
        m_liveTime -= Time.deltaTime;
        if (m_liveTime <= 0)
        {
            DetachEmitters();
            Destroy(gameObject);
        }
	}

    void DetachEmitters()
    {
        // Walks the children from last to first because clearing a child's parent removes it from
        // this list and would shift the later indices.
        for (int i = myTransform.childCount - 1; i >= 0; i--)
        {
            Transform child = myTransform.GetChild(i);
            ParticleEmitter childEmitter = child.GetComponent<ParticleEmitter>();
            if (childEmitter)
            {
                // Unparented emitters survive the Destroy below, stop emitting and destroy
                // themselves once their remaining particles are gone, so the effect fades instead
                // of vanishing.
                child.parent = null;
                childEmitter.emit = false;
                child.GetComponent<ParticleAnimator>().autodestruct = true;
            }
        }
    }
}
