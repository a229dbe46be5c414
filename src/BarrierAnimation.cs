/*
 * Plays the legacy Animation clips of a barrier model in one of two modes. With m_fusionPoint set,
 * Awake puts run, idle, into, attack and die on separate layers, and the On methods enable states
 * so that higher layers override lower ones, with attack mixed only onto the fusion point's part
 * of the skeleton. Without it, each method plays or crossfades a single clip. Barrier polls
 * IsDying to learn when a death has finished.
 */
using UnityEngine;

[AddComponentMenu("Barrier/Barrier Animation")]
public class BarrierAnimation : MonoBehaviour
{	
	public Transform m_fusionPoint = null;
	public AnimationClip m_animIdle = null;
	public AnimationClip m_animBeHit = null;
	public AnimationClip m_animAttack = null;
	public AnimationClip m_animFire = null;
	public AnimationClip m_animDie = null;
	public AnimationClip m_animAway = null;
	public AnimationClip m_animInto = null;
	public AnimationClip m_animKiss = null;
	public AnimationClip m_animKissLoop = null;
	public AnimationClip m_aniRun = null;
	private Animation _animation = null;
	public float AnimationRate = 1.0F;

	void Awake()
	{
		// animation is the legacy shortcut to this object's Animation component, and every method
		// below relies on it.
		_animation = animation;
		if (m_fusionPoint != null)
		{
			if (m_aniRun != null)
			{
				// Layer order is run 0, idle 1, into 2, attack 3 and die 5; a higher enabled layer
				// at weight 1 takes precedence.
				_animation[m_aniRun.name].layer = 0;
				_animation[m_aniRun.name].weight = 1.0f;
				_animation[m_aniRun.name].enabled = false;
			}
			if (m_animInto != null)
			{
				_animation[m_animInto.name].layer = 2;
				_animation[m_animInto.name].weight = 1.0f;
				_animation[m_animInto.name].enabled = false;
			}
			if (m_animIdle != null)
			{
				_animation[m_animIdle.name].layer = 1;
				_animation[m_animIdle.name].weight = 1.0f;
				_animation[m_animIdle.name].enabled = false;
			}
			if (m_animAttack != null)
			{
				_animation[m_animAttack.name].layer = 3;
				_animation[m_animAttack.name].weight = 1.0f;
				_animation[m_animAttack.name].blendMode = AnimationBlendMode.Blend;
				// AddMixingTransform limits the attack clip to m_fusionPoint and its children, so
				// the rest of the body keeps its lower-layer animation.
				_animation[m_animAttack.name].AddMixingTransform(m_fusionPoint);
				_animation[m_animAttack.name].enabled = false;
			}
			if (m_animDie != null)
			{
				_animation[m_animDie.name].layer = 5;
				_animation[m_animDie.name].weight = 1.0f;
				_animation[m_animDie.name].enabled = false;
			}
		}
	}

	public bool isPlaying
	{
		get
		{
			return _animation.isPlaying;
		}
	}
	public void OnStop()
	{
		_animation.Stop();
	}

	public void OnRun()
	{
		if (m_aniRun == null)
		{
			return;
		}
		if (m_fusionPoint != null)
		{
			_animation[m_aniRun.name].weight = 1.0f;
			_animation[m_aniRun.name].enabled = true;
		}
		else
		{
			_animation.Play(m_aniRun.name);
		}
		_animation[m_aniRun.name].speed = AnimationRate;

	}
	public float OnInto()
	{
		if (m_animInto == null)
		{
			return 0.0f;
		}
		if (m_fusionPoint != null)
		{
			_animation[m_animInto.name].enabled = true;
		}
		else
		{
			_animation.Play(m_animInto.name);
		}

		// Returns the clip length in seconds, which the speed setting does not change; it returns
		// 0 when no into clip is set.
		_animation[m_animInto.name].speed = AnimationRate;

		return _animation[m_animInto.name].length;
	}
	public void OnIdle()
	{
		// Unlike OnRun and OnAttack, this has no null check, so m_animIdle must be assigned.
		if (m_fusionPoint != null)
		{
			_animation[m_animIdle.name].weight = 1.0f;
			_animation[m_animIdle.name].enabled = true;
		}
		else
		{
			_animation.Play(m_animIdle.name);
		}
		_animation[m_animIdle.name].speed = AnimationRate;
	}
	
	public bool IsAttackLoop()
	{
		// True only when an attack clip is set and it loops.
		return m_animAttack != null && m_animAttack.wrapMode == WrapMode.Loop;
	}
	public void OnAttack()
	{
		if (m_animAttack == null)
		{
			return;
		}
		if (m_fusionPoint != null)
		{
			_animation[m_animAttack.name].weight = 1.0f;
			_animation[m_animAttack.name].enabled = true;
		}
		else
		{
			_animation.Play(m_animAttack.name);
		}
	}
	public void OnFire()
	{
		if (m_animFire != null)
		{
			if (m_fusionPoint != null)
			{
				_animation[m_animFire.name].enabled = true;
			}
			else
			{
				_animation.Play(m_animFire.name);
			}
		}
	}
	public void OnDamage()
	{
		_animation.CrossFade(m_animBeHit.name, 0.1f);
		// The hit clip plays first and idle is queued to start after it completes; both clips must
		// be set.
		_animation.CrossFadeQueued(m_animIdle.name, 0.1f, QueueMode.CompleteOthers);
	}
	public void OnDie()
	{
		if (m_fusionPoint != null)
		{
			// A die clip with WrapMode.Once switches off the other layers so it plays alone; other
			// wrap modes just enable die on its top layer.
			if (m_animDie.wrapMode == WrapMode.Once)
			{
				DisableOthers();
			}
			_animation[m_animDie.name].enabled = true;
		}
		else
		{
			_animation.CrossFade(m_animDie.name, 0.1f);
		}
	}
	public void OnDie(float speed)
	{
		// Sets the speed and switches to die without fading, in either mode.
		_animation[m_animDie.name].speed = speed;
		_animation.CrossFade(m_animDie.name, 0f);
	}
	public void OnAway()
	{
		_animation.CrossFade(m_animAway.name, 0.1f);
	}
	// 状态输出
	public bool IsInto()
	{
		return _animation.IsPlaying(m_animInto.name);
	}
	public bool IsAttacking()
	{
		return _animation.IsPlaying(m_animAttack.name);
	}
	/// <summary>
	/// Turns false once the die clip ends, which is when Barrier destroys the object.
	/// </summary>
	public bool IsDying()
	{
		return _animation.IsPlaying(m_animDie.name);
	}
	public void OnKiss()
	{
		_animation.Play(m_animKiss.name);
		// Kiss plays, then the loop clip is queued to follow it.
		_animation.CrossFadeQueued(m_animKissLoop.name, 0.1f);
	}
	public bool IsKissing()
	{
		return _animation.IsPlaying(m_animKiss.name);
	} 
	/// <summary>
	/// Leaves the die clip running while switching off the other layers.
	/// </summary>
	private void DisableOthers()
	{
		if (m_aniRun != null)
		{
			_animation[m_aniRun.name].enabled = false;
		}
		if (m_animInto != null)
		{
			_animation[m_animInto.name].enabled = false;
		}
		if (m_animIdle != null)
		{
			_animation[m_animIdle.name].enabled = false;
		}
		if (m_animAttack != null)
		{
			_animation[m_animAttack.name].enabled = false;
		}
	} 
}
