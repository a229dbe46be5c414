/*
 * Plays a vehicle model's legacy Animation clips on request from Vehicle subclasses, crossfading
 * over 0.1 seconds except for start.
 */
using UnityEngine;

[AddComponentMenu("Drop/Vehicle Animation")]
public class VehicleAnimation : MonoBehaviour
{
    public AnimationClip m_animDrive;
    public AnimationClip m_animStart;
    public AnimationClip m_animEnd;
    public AnimationClip m_animHit;
    public AnimationClip m_animDie;

	private Animation _animation;

	// Use this for initialization
	void Awake ()
    {
        // Caches the legacy Animation component through the deprecated animation shortcut.
        _animation = animation;
	}

	// Update is called once per frame
	void Update () {
	}

	public void OnDrive()
	{
        _animation.CrossFade(m_animDrive.name, 0.1f);
	}

	public void OnStart ()
	{
        // Play switches to the start clip at once, with no crossfade.
        _animation.Play(m_animStart.name);
    }

	public void OnEnd ()
	{
        _animation.CrossFade(m_animEnd.name, 0.1f);
    }

    public void OnHit()
    {
        _animation.CrossFade(m_animHit.name, 0.1f);
        // The drive clip is queued to crossfade in after the hit clip and the other playing clips
        // finish, so the vehicle resumes driving.
        _animation.CrossFadeQueued(m_animDrive.name, 0.1f, QueueMode.CompleteOthers);
    }

    public void OnDie()
    {
        _animation.CrossFade(m_animDie.name, 0.1f);
    }
}
