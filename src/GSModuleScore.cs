/*
 * Turns the global kill count into a score, a combo multiplier and praise pop-ups, moves an aiming
 * sight and tests hits through it, and flies reward icons up from the score area. Each LateUpdate
 * compares GameScore.kills with the last seen count; new kills raise the 0–9 multiplier if they
 * come within five seconds of the previous kill, and each is worth the current multiplier. With no
 * kills the multiplier falls by one every five seconds. Awake sets the static instance, and Start
 * must run before aiming works, because it caches the sight's transform that HitDetermine and
 * enableAim depend on.
 */
using UnityEngine;


[AddComponentMenu("UI/GS Module Score")]
public class GSModuleScore : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance; cycles 1, 2, 3 to pick the reward icon's landing slot.
    /// </summary>
    private static int iRewardSlot = 1;

    /// <summary>
    /// Seconds within which a kill extends the combo, and also the interval at which an idle combo
    /// drops by one.
    /// </summary>
    const float d_killTimeout = 5f;

    public static GSModuleScore instance;

    public GameObject frontSightParent;
    public float screenWidth;
    public float screenHeight;

    public UILabel m_killCombo;
    public TweenScale m_killTween;

    public UISlider m_comboLeft;
    public UISlider m_comboRight;

    public UILabel m_score;

    public UISprite m_spriteGood;
    public TweenScale m_tweenGood;

    public UISprite m_spriteNice;
    public TweenScale m_tweenNice;

    public UISprite m_spritePerfect;
    public TweenScale m_tweenPerfect;

    int d_lastKill;
    int d_killCombo;

    /// <summary>
    /// Counts frames with a timely kill. It triggers Good at 2, Nice at 5 and Perfect at 10 and 16,
    /// and resets to 0 when a kill comes late.
    /// </summary>
    int d_compliementCombo;

    float d_lastKillTime, d_lastComboTime;

    bool d_aimEnabled;

    Transform d_fsTF;

    public bool enableAim
    {
        // Stays false until Start has cached the sight transform, even after the setter has run.
        get { return d_fsTF != null && d_aimEnabled; }
        set
        {
            d_aimEnabled = value;
            frontSightParent.SetActive(d_aimEnabled);
        }
    }


    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        d_fsTF = frontSightParent.transform;

        if (m_tweenGood != null)
        {
            // The finish callbacks hide each pop-up again so a later ResetToBeginning shows it
            // afresh.
            m_tweenGood.SetOnFinished(OnTweenGood);
        }

        if (m_tweenNice != null)
        {
            m_tweenNice.SetOnFinished(OnTweenNice);
        }

        if (m_tweenPerfect != null)
        {
            m_tweenPerfect.SetOnFinished(OnTweenPerfect);
        }

        m_score.text = string.Format("{0:D4}", 0);

        if (m_killCombo != null)
        {
            m_killCombo.text = "0X";
        }
    }

    void LateUpdate()
    {
        int killNum = GameScore.kills;

        if (killNum > d_lastKill)
        {
            // For example, with the last kill at t=10, a kill at t=14 extends the combo but one at
            // t=16 resets the praise counter.
            if (Time.time < (d_lastKillTime + d_killTimeout))
            {
                d_compliementCombo++;

                if (d_compliementCombo == 2 && m_spriteGood != null & m_tweenGood != null)
                {
                    m_spriteGood.enabled = true;
                    m_tweenGood.enabled = true;

                    m_tweenGood.ResetToBeginning();
                    m_tweenGood.PlayForward();
                }
                else if (d_compliementCombo == 5 && m_spriteNice != null & m_tweenNice != null)
                {
                    m_spriteNice.enabled = true;
                    m_tweenNice.enabled = true;

                    m_tweenNice.ResetToBeginning();
                    m_tweenNice.PlayForward();
                }
                else if (d_compliementCombo == 10 && m_spritePerfect != null & m_tweenPerfect != null)
                {
                    m_spritePerfect.enabled = true;
                    m_tweenPerfect.enabled = true;

                    m_tweenPerfect.ResetToBeginning();
                    m_tweenPerfect.PlayForward();
                }
                else if (d_compliementCombo == 16 && m_spritePerfect != null & m_tweenPerfect != null)
                {
                    // Drops the counter to 6, so Good and Nice don't replay until a late kill
                    // resets it, and Perfect fires again at 10 and 16.
                    d_compliementCombo -= 10;

                    m_spritePerfect.enabled = true;
                    m_tweenPerfect.enabled = true;

                    m_tweenPerfect.ResetToBeginning();
                    m_tweenPerfect.PlayForward();
                }
            }
            else
            {
                d_compliementCombo = 0;
            }

            if (Time.time < (d_lastKillTime + d_killTimeout))
            {
                d_killCombo++;
                // The multiplier is capped at 9, which matches the slider scale of d_killCombo /
                // 9.
                d_killCombo = Mathf.Min(9, d_killCombo);

                if (m_killTween != null)
                {
                    m_killTween.enabled = true;
                    m_killTween.ResetToBeginning();
                    m_killTween.PlayForward();
                }
            }

            d_lastKillTime = Time.time;
            d_lastComboTime = Time.time;

            // Several kills in one frame all use the same multiplier: a combo of 3 with 2 new
            // kills adds 6. A late kill adds the current combo without raising it, so after a full
            // decay it scores 0.
            int newScore = d_killCombo * (killNum - d_lastKill);

            GameScore.score += newScore;

            d_lastKill = killNum;
        }
        else if (Time.time > (d_lastComboTime + d_killTimeout))
        {
            d_killCombo--;
            d_killCombo = Mathf.Max(0, d_killCombo);

            // Advancing by the timeout, not resetting to now, removes one step per five idle
            // seconds: a combo of 4 last scored at t=10 becomes 3 after t=15 and 2 after t=20.
            d_lastComboTime += d_killTimeout;
        }

        m_score.text = string.Format("{0:D4}", GameScore.score);

        if (m_killCombo != null)
        {
            m_killCombo.text = d_killCombo.ToString() + "X";
        }

        if (m_comboLeft != null)
        {
            m_comboLeft.value = d_killCombo / 9f;
        }
        if (m_comboRight != null)
        {
            m_comboRight.value = d_killCombo / 9f;
        }
    }

    void OnTweenGood()
    {
        m_spriteGood.enabled = false;
        m_tweenGood.enabled = false;
    }

    void OnTweenNice()
    {
        m_spriteNice.enabled = false;
        m_tweenNice.enabled = false;
    }

    void OnTweenPerfect()
    {
        m_spritePerfect.enabled = false;
        m_tweenPerfect.enabled = false;
    }


    /// <summary>
    /// Returns false and leaves the sight where it is when aiming is off or Start hasn't run.
    /// Otherwise it moves the sight, and returns true whether or not the ray hits.
    /// </summary>
    public bool HitDetermine(float range, out Vector3 target, out bool ishit)
    {
        ishit = false;
        target = Vector3.zero;

        if (d_fsTF == null || !d_aimEnabled)
        {
            return false;
        }

        // The input change is a fraction of the screen size. X is clamped to ±10% of the
        // screenWidth field and y to ±half the real screen height.
        float x = Mathf.Clamp(d_fsTF.localPosition.x + GSModuleInput.axisChg.x * Screen.width, screenWidth * -0.1f, screenWidth * 0.1f);

        float y = Mathf.Clamp(d_fsTF.localPosition.y + GSModuleInput.axisChg.y * Screen.height, Screen.height * -0.5f, Screen.height * 0.5f);


        d_fsTF.localPosition = new Vector3(x, y, 0);
        // The sight lives in UI space, so it goes to screen coordinates through the UI camera
        // before the main camera casts the game-world ray.
        Vector3 point = UICamera.mainCamera.WorldToScreenPoint(d_fsTF.position);
        point.z = 0f;

        // Only colliders on layer 10 count as hits.
        int layerMask = (1 << 10);

        Ray r = Camera.main.ScreenPointToRay(point);
        ishit = Physics.Raycast(r, range, layerMask);
        // The target is always the point at full range along the ray, even when something nearer
        // was hit.
        target = r.origin + r.direction * range;

        return true;
    }


    public void OnSetRewardNumber(DropData dd)
    {
        // Both lookups search by name through the children, so the hierarchy needs a "Score" child
        // that holds a "GoldenNumber" template.
        GameObject goScore = GenericHelper.FindChildByName(this.gameObject, "Score", true);
        GameObject goNumber = GenericHelper.FindChildByName(goScore, "GoldenNumber", true); //reward number object

        Vector3 orgPos = goNumber.transform.position;

        // Clones the template under Score, so each reward gets its own icon, which starts at the
        // template's position.
        GameObject goNew = NGUITools.AddChild(goScore, goNumber);

        goNew.SetActive(true);


        UISprite sprite = goNew.GetComponent<UISprite>();
        sprite.spriteName = dd.picture;

        Vector3 vv = new Vector3(this.transform.position.x, this.transform.position.y + 100.0F, this.transform.position.z);

        // iRewardSlot is static, so all instances share the rotation of centre, then left by 220,
        // then right by 220. This spreads rewards given in quick succession.
        if (iRewardSlot == 1)
        {
            vv = new Vector3(this.transform.position.x, this.transform.position.y + 100.0F, this.transform.position.z);
            iRewardSlot++;
        }
        else if (iRewardSlot == 2)
        {
            vv = new Vector3(this.transform.position.x - 220, this.transform.position.y + 100.0F, this.transform.position.z);
            iRewardSlot++;
        }
        else if (iRewardSlot == 3)
        {
            vv = new Vector3(this.transform.position.x + 220, this.transform.position.y + 100.0F, this.transform.position.z);
            iRewardSlot = 1;
        }

        goNew.transform.position = orgPos;

        // Moves the icon in local space to the chosen slot over 1.5 seconds, then sends
        // OnRewardFinish to this component's object.
        iTween.MoveTo(goNew, iTween.Hash("position", vv, "time", 1.5F, "islocal", true, "oncompletetarget", transform.gameObject, "oncomplete", "OnRewardFinish"));
    }

    /// <summary>
    /// Does the same as OnSetRewardNumber but flies the icon 150 above instead of 100. It shares
    /// the same iRewardSlot rotation.
    /// </summary>
    public void OnSetRewardNumberStar(DropData dd)
    {
        GameObject goScore = GenericHelper.FindChildByName(this.gameObject, "Score", true);
        GameObject goNumber = GenericHelper.FindChildByName(goScore, "GoldenNumber", true); //reward number object

        Vector3 orgPos = goNumber.transform.position;

        GameObject goNew = NGUITools.AddChild(goScore, goNumber);

        goNew.SetActive(true);
        UISprite sprite = goNew.GetComponent<UISprite>();
        sprite.spriteName = dd.picture;

        Vector3 vv = new Vector3(this.transform.position.x, this.transform.position.y + 100.0F, this.transform.position.z);

        // Consumes the next slot from the same counter, so ordinary and star rewards interleave in
        // one sequence.
        if (iRewardSlot == 1)
        {
            vv = new Vector3(this.transform.position.x, this.transform.position.y + 150.0F, this.transform.position.z);
            iRewardSlot++;
        }
        else if (iRewardSlot == 2)
        {
            vv = new Vector3(this.transform.position.x - 220, this.transform.position.y + 150.0F, this.transform.position.z);
            iRewardSlot++;
        }
        else if (iRewardSlot == 3)
        {
            vv = new Vector3(this.transform.position.x + 220, this.transform.position.y + 150.0F, this.transform.position.z);
            iRewardSlot = 1;
        }

        goNew.transform.position = orgPos;


        iTween.MoveTo(goNew, iTween.Hash("position", vv, "time", 1.5F, "islocal", true, "oncompletetarget", transform.gameObject, "oncomplete", "OnRewardFinish"));
    }

    /// <summary>
    /// Hides the GoldenNumber template itself and stops its alpha tween; any clones already made
    /// are left as they are.
    /// </summary>
    void OnRewardOver()
    {
        GameObject goNumber = GenericHelper.FindChildByName(this.transform.gameObject, "GoldenNumber", true);	//奖励数字

        TweenAlpha ta = goNumber.GetComponent<TweenAlpha>();
        ta.enabled = false;
        goNumber.SetActive(false);
    }
}
