/*
 * Runs a destructible car. It appears within display distance, or is marked Dead if a boss is
 * being encountered. Idle frames act only inside attack range: they show the HP bar after the
 * first hit, swap to a burning model after five hits, show a destroy hint once, or dispose the car
 * once it is passed. Dying and bumping both play an explosion that swaps in the wrecked model.
 * Dying also plays sound, hides the body and counts the mission; bumping applies a drop instead.
 * Both end in Dead, and CustomDead removes the object one second later.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Barrier/TaxiCar")]
public class TaxiCar : Barrier 
{
    private AudioSource _CarBoomAudio;
    private GameObject modelFire;
    private GameObject modelBoom;
    private bool isFirstShowHint = true;
	void Start()
	{
        _CarBoomAudio = gameObject.GetComponent<AudioSource>();
	    InitBarrier();
	}
	
    protected override void CustomInactive(Vector3 toward_barrier)
    {     
        if (toward_barrier.magnitude < this.barrierData.displayDistance && ShootManager.instance.gameStatus == ShootStatus.Running && !this.isBoss)
        {
            if (GameRuntimeData.currentEncounterBoss)
            {
                d_state = BarrierState.Dead;
            }
            else
            {
                DisplayHpBar(false);
                DisplayBody(true);
                UpdateHpBar();
                d_state = BarrierState.Idle;
            }
        }
    }
    protected override void CustomIdle(Vector3 player_forward, Vector3 toward_barrier)
    {
        // Nothing happens while idle until the player is inside attack range, including the
        // disposal check.
        if (toward_barrier.magnitude < this.barrierData.attackAnimate)
        {
            // 判断玩家是否在杀手的前方区域
            float dotProduct = Vector3.Dot(player_forward, toward_barrier);

            // 玩家在杀手的前方区域（屏幕右方）
            if (dotProduct > 0)
            {
                if (null != gameObject.GetComponent<Health>())
                {
                    Health health = gameObject.GetComponent<Health>();
                    if (!health.IsFirstHit())
                    {
                        DisplayHpBar(true);
                        UpdateHpBar();
                    }
                }
				// hit 5 play fire
				Health curHealth = transform.GetComponent<Health>();
				// After five hits, the intact model is hidden in favour of the burning model and
				// fire effect. This repeats every idle frame while the condition holds.
				if(curHealth !=null && curHealth.hitCnt >= 5)
				{
					modelFire = GenericHelper.FindChildByName(transform.gameObject,"ModelFire",true);
					modelFire.SetActive(true);
					Renderer render = modelFire.GetComponent<MeshRenderer>();
					if(null != render && render.materials.Length > 0)
					{
						// The first material of the burning model becomes materialEffect.
						materialEffect = render.materials[0];
					}
					GameObject carfire = GenericHelper.FindChildByName(transform.gameObject,"FX_carfire",true);
					carfire.SetActive(true);
					m_model.SetActive(false);
				}
                if (isFirstShowHint)
                {
                    GSPanelMain.instance.OnShowDestroyHint(gameObject);
                    isFirstShowHint = false;
                }
            }
            else
            {
				DisplayHpBar(false);
                this.d_state = BarrierState.Disposed;
            }
        }
    }

    protected override void CustomDead()
    {
        // Destroys the object one second after it reaches Dead, leaving time for the explosion to
        // show.
        StartCoroutine(WaitDestroy());
    }

	protected override void CustomDie()
	{
        if (_animation != null)
        {
            _animation.Play();
        }

        if (_CarBoomAudio != null)
        {
            _CarBoomAudio.volume = GameDataMng.UserSetting.AudioVolume;
            _CarBoomAudio.Play();
        }

        // The children are looked up by name each time, and the returned objects are used without
        // a null check.
        GameObject carFire = GenericHelper.FindChildByName(this.transform.gameObject,"FX_carfire",true);
        carFire.SetActive(false);
        GameObject hit_carboom = GenericHelper.FindChildByName(this.transform.gameObject,"hit_carboom",true);
        hit_carboom.SetActive(true);
        modelFire = GenericHelper.FindChildByName(this.transform.gameObject,"ModelFire",true);
        modelFire.SetActive(false);

        modelBoom = GenericHelper.FindChildByName(this.transform.gameObject,"ModelBoom",true);
        modelBoom.SetActive(true);

        DisplayHpBar(false);
	    DisplayBody(false, false);
        MissionManager.Share.Count("Car");
        this.d_state = BarrierState.Dead;
	}
    /// <summary>
    /// Shows the same explosion visuals as CustomDie, but without the sound, body hiding or mission
    /// count, and applies a drop before going Dead.
    /// </summary>
    protected override void CustomBump()
    {
        if (_animation != null)
        {
            _animation.Play();
        }

        GameObject carFire = GenericHelper.FindChildByName(this.transform.gameObject, "FX_carfire", true);
        carFire.SetActive(false);
        GameObject hit_carboom = GenericHelper.FindChildByName(this.transform.gameObject, "hit_carboom", true);
        hit_carboom.SetActive(true);
        modelFire = GenericHelper.FindChildByName(this.transform.gameObject, "ModelFire", true);
        modelFire.SetActive(false);

        modelBoom = GenericHelper.FindChildByName(this.transform.gameObject, "ModelBoom", true);
        modelBoom.SetActive(true);

        ApplyDrop();

        this.d_state = BarrierState.Dead;
    }

    protected override void FindModelMaterial()
    {
        // Reuses an existing colour component, or adds one initialised with "Model".
        this.textureColorChange = this.gameObject.GetComponent<TextureColorChange>();
        if (null == this.textureColorChange)
        {
            this.textureColorChange = this.gameObject.AddComponent<TextureColorChange>();
            this.textureColorChange.Init("Model");
        }

    }
    IEnumerator WaitDestroy()
    {
        yield return new WaitForSeconds(1);
        GameObject.Destroy(this.gameObject);
    }

}
