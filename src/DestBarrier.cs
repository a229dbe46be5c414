/*
 * Handles a breakable prop with an intact and a broken model, switched by state. CustomInactive
 * reveals it within display distance, or during a boss encounter marks it Dead unseen and
 * unscored. Damage moves it to Dead, where the broken model is shown and a one-time random score
 * is awarded.
 */
using UnityEngine;

public class DestBarrier : Barrier
{
    public bool m_isbroken = false;
    public GameObject m_modelnew;
    public GameObject m_modelbroken;
    public GameObject m_fxHit;

    private bool m_hasShowed = false;

    void Start()
    {
        InitBarrier();
    }

	protected override void CustomInactive(Vector3 toward_barrier)
    {
        // Within display distance while running, a non-boss prop goes straight to Dead if a boss
        // encounter is active, unseen and paying no score.
        if (toward_barrier.magnitude < barrierData.displayDistance && ShootManager.instance.gameStatus == ShootStatus.Running && !isBoss && GameRuntimeData.currentEncounterBoss)
        {
            DisplayBody(false, false);
            // Setting m_hasShowed here stops ShowScore from awarding points for this prop.
            m_hasShowed = true;
            d_state = BarrierState.Dead;
        }
        else if (toward_barrier.magnitude < barrierData.displayDistance && ShootManager.instance.gameStatus == ShootStatus.Running && !isBoss && !GameRuntimeData.currentEncounterBoss)
        {
            DisplayBody(true, true);

            // m_isbroken picks the starting state: Broken when set, Idle otherwise.
            d_state = m_isbroken ? BarrierState.Broken : BarrierState.Idle;
        }
        
    }

    protected override void CustomIdle(Vector3 player_forward, Vector3 toward_barrier)
    {
        m_modelnew.SetActive(true);
        m_modelbroken.SetActive(false);
    }

    protected override void CustomDamage()
    {
        DisplayBody(false, true);
        d_state = BarrierState.Dead;
    }

    protected override void CustomDead()
    {
        m_modelnew.SetActive(false);
        m_modelbroken.SetActive(true);

        ShowScore();
    }

    protected override void CustomDie()
    {   
        d_state = BarrierState.Dead;
    }

    private void ShowScore()
    {
        // The flag limits the award to one, however often CustomDead calls this.
        if (m_hasShowed)
        {
            return;
        }

        m_hasShowed = true;
        
        var dropData = new DropData();
        // The int overload of Random.Range excludes 3, so buff is 1 or 2 and the picture becomes
        // "add_1" or "add_2".
        dropData.buff = Random.Range(1, 3);
        dropData.picture = "add_" + dropData.buff;
        GameScore.score += (int)dropData.buff;
        GSModuleScore.instance.OnSetRewardNumber(dropData);
    }
}
