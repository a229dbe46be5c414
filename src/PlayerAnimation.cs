using UnityEngine;

/// <summary>
/// Drives the legacy Animation of the player model for PlayerShoot's state machine.
/// Clip names are "<State>_<weapon typeId>" for the on-foot states (Idle_1, Run_1, Fire_1 ...)
/// and "<State>_<vehicle flag>" for the vehicle states (VehicleStart_1, FlyingOff_2 ...).
/// Base loops (Idle, Run, VehicleDrive, Flying) are on layer 0; the fire clips are on layers 1/2
/// so they mix over the base loop. The Is* queries tell whether a one-shot clip still plays.
/// </summary>
[AddComponentMenu("Player/Player Animation")]
public class PlayerAnimation : MonoBehaviour
{
	private Animation _animation;

	// Current weapon type, for the states whose callers do not pass it (jump, accelerate...).
	private int d_type;

	// Base loop that one-shots (hit, land, slip...) fall back to when they end.
	private string d_loopState = "Idle";
	private int d_loopId;

	private Animation anim
	{
		get
		{
			if(_animation == null)
			{
				_animation = GetComponentInChildren<Animation>();
				if(_animation == null)
				{
					_animation = gameObject.AddComponent<Animation>();
				}
			}
			return _animation;
		}
	}

	void Awake()
	{
		_animation = anim;
	}

	private string LoopName
	{
		get { return d_loopState + "_" + d_loopId; }
	}

	// Sets layer and wrap mode of a clip; null when the model has no such clip.
	private AnimationState Clip(string name, int layer, WrapMode wrap)
	{
		AnimationState state = anim[name];
		if(state != null)
		{
			state.layer = layer;
			state.wrapMode = wrap;
		}
		return state;
	}

	private void PlayLoop(string state, int id)
	{
		d_loopState = state;
		d_loopId = id;
		if(Clip(LoopName, 0, WrapMode.Loop) != null)
		{
			anim.CrossFade(LoopName, 0.1f);
		}
	}

	private void PlayOnce(string name)
	{
		if(Clip(name, 0, WrapMode.Once) != null)
		{
			anim.Play(name);
		}
	}

	// A one-shot, then the current base loop once it has finished.
	private void PlayOnceThenLoop(string name)
	{
		PlayOnce(name);
		if(Clip(LoopName, 0, WrapMode.Loop) != null)
		{
			anim.CrossFadeQueued(LoopName, 0.1f, QueueMode.CompleteOthers);
		}
	}

	private bool IsPlaying(string name)
	{
		return anim.IsPlaying(name);
	}

	#region On foot

	public void OnIdle(int type)
	{
		d_type = type;
		PlayLoop("Idle", type);
	}

	public void OnStart(int type)
	{
		d_type = type;
		d_loopState = "Run";
		d_loopId = type;
		PlayOnceThenLoop("Start_" + type);
	}

	public bool IsStarting(int type)
	{
		return IsPlaying("Start_" + type);
	}

	public void OnRun(int type)
	{
		d_type = type;
		PlayLoop("Run", type);
	}

	// t: seconds to the apex; the clip is stretched over the whole jump (up and down).
	public void OnJump(float t)
	{
		string name = "Jump_" + d_type;
		AnimationState state = Clip(name, 0, WrapMode.ClampForever);
		if(state != null)
		{
			state.speed = (t > 0f && state.length > 0f) ? state.length / (2f * t) : 1f;
			anim.Play(name);
		}
	}

	// t: seconds of the jump onto a vehicle.
	public void OnJumpUp(float t)
	{
		string name = "JumpUp_" + d_type;
		AnimationState state = Clip(name, 0, WrapMode.ClampForever);
		if(state != null)
		{
			state.speed = (t > 0f && state.length > 0f) ? state.length / t : 1f;
			anim.Play(name);
		}
	}

	public void OnLand(int type)
	{
		d_type = type;
		d_loopState = "Run";
		d_loopId = type;
		PlayOnceThenLoop("Land_" + type);
	}

	public void OnSlip(int type)
	{
		d_type = type;
		PlayOnceThenLoop("Slip_" + type);
	}

	public bool IsSlipping()
	{
		return IsPlaying("Slip_" + d_type);
	}

	public void OnHit(int type)
	{
		d_type = type;
		PlayOnceThenLoop("Hit_" + type);
	}

	public void OnBump(int type)
	{
		d_type = type;
		PlayOnceThenLoop("Bump_" + type);
	}

	public void OnDie(int type)
	{
		d_type = type;
		anim.Stop();
		PlayOnce("Die_" + type);
	}

	public bool IsDying(int type)
	{
		return IsPlaying("Die_" + type);
	}

	// The run clip is sped up while charging.
	public void OnAccelerate(float f)
	{
		AnimationState state = anim["Run_" + d_type];
		if(state != null)
		{
			state.speed = f;
		}
	}

	public void OnDecelerate()
	{
		AnimationState state = anim["Run_" + d_type];
		if(state != null)
		{
			state.speed = 1f;
		}
	}

	public void OnStop()
	{
		PlayLoop("Idle", d_type);
	}

	#endregion

	#region Fire (mixed over the base loop)

	public void OnFire(int type)
	{
		d_type = type;
		if(Clip("Fire_" + type, 1, WrapMode.Once) != null)
		{
			anim.Play("Fire_" + type);
		}
	}

	public void OnFireOff(int type)
	{
		d_type = type;
		if(Clip("FireOff_" + type, 2, WrapMode.Once) != null)
		{
			anim.Play("FireOff_" + type);
		}
	}

	public void OnFireBoth(int type)
	{
		d_type = type;
		if(Clip("FireBoth_" + type, 1, WrapMode.Once) != null)
		{
			anim.Play("FireBoth_" + type);
		}
	}

	public void OnStopFire(int type)
	{
		anim.Stop("Fire_" + type);
		anim.Stop("FireBoth_" + type);
	}

	public void OnStopFireOff(int type)
	{
		anim.Stop("FireOff_" + type);
	}

	// The new weapon's clip, and the base loop carried over to the new weapon type.
	public void OnSwitchWeapon(int type)
	{
		d_type = type;
		if(d_loopState == "Run" || d_loopState == "Idle")
		{
			PlayLoop(d_loopState, type);
		}
		if(Clip("SwitchWeapon_" + type, 1, WrapMode.Once) != null)
		{
			anim.Play("SwitchWeapon_" + type);
		}
	}

	#endregion

	#region Vehicle (motor)

	public void OnVehicleStart(int flag)
	{
		anim.Stop();
		PlayOnce("VehicleStart_" + flag);
	}

	public bool IsVehicleStarting(int flag)
	{
		return IsPlaying("VehicleStart_" + flag);
	}

	public void OnVehicleDrive(int flag)
	{
		PlayLoop("VehicleDrive", flag);
	}

	public void OnVehicleHit(int flag)
	{
		PlayOnceThenLoop("VehicleHit_" + flag);
	}

	public void OnVehicleOff(int flag)
	{
		anim.Stop();
		PlayOnce("VehicleOff_" + flag);
	}

	public bool IsVehicleOffing(int flag)
	{
		return IsPlaying("VehicleOff_" + flag);
	}

	public void OnVehicleDie(int flag)
	{
		anim.Stop();
		PlayOnce("VehicleDie_" + flag);
	}

	public bool IsVehicleDying(int flag)
	{
		return IsPlaying("VehicleDie_" + flag);
	}

	#endregion

	#region Flying (wing)

	public void OnFlyingStart(int flag, int type)
	{
		d_type = type;
		anim.Stop();
		d_loopState = "Flying";
		d_loopId = flag;
		PlayOnceThenLoop("FlyingStart_" + flag);
	}

	public bool IsFlyingStarting(int flag)
	{
		return IsPlaying("FlyingStart_" + flag);
	}

	public void OnFlyingOff(int flag)
	{
		anim.Stop();
		PlayOnce("FlyingOff_" + flag);
	}

	public bool IsFlyingOffing(int flag)
	{
		return IsPlaying("FlyingOff_" + flag);
	}

	public void OnFlyingDie(int flag)
	{
		anim.Stop();
		PlayOnce("FlyingDie_" + flag);
	}

	public bool IsFlyingDying(int flag)
	{
		return IsPlaying("FlyingDie_" + flag);
	}

	#endregion
}
