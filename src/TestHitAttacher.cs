/*
 * Plays the target side of a hit preview. Start_Key resets the enemy to its preset position and
 * arms a run, and Update then walks the ActionFlag state machine on the ActionTime frame counter.
 * In state 1 the first hit lands at Start_HitEffect_Frame and each later hit at its Combo frame,
 * each crossfading a damage clip and spawning a hit effect into its own slot. State 2 schedules
 * removal of every clone, and state 3 waits out AnimationLength before returning to idle. The
 * arrow keys switch facing only while idle.
 */
using UnityEngine;

public class TestHitAttacher : MonoBehaviour
{
    public GameObject HitEffect_Prefab;
    public float Start_HitEffect_Frame;
    /// <summary>
    /// One slot for the first hit plus one per Combo entry, allocated only on Start_Key.
    /// </summary>
    private GameObject[] Prefab_HitEffect_Clone;

    private bool HitEffect_Flag = false;
    private float HitEffect_Length;

    public KeyCode Start_Key = KeyCode.P;

    public float HitEffect_remove_delay_Sec = 1.0f;

    public Vector3 HitEffect_offset_pos = new Vector3();
    public Vector3 HitEffect_Random_pos = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 HitEffect_offset_angle = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 HitEffect_offset_scale = new Vector3(1.0f, 1.0f, 1.0f);

    private Vector3 HitEffect_Transform = new Vector3();

    /// <summary>
    /// Copied in Start; a flip negates the copy's x, not this field.
    /// </summary>
    public Vector3 Enemy_PresetPosition = new Vector3(5.15f, 0.0f, 0.0f);
    private float TurnScale_x = 1.0f;

    private Vector3 Enemy_Transform = new Vector3();
    private Vector3 Enemy_Rotate = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 Enemy_Scale = new Vector3(1.0f, 1.0f, 1.0f);

    private bool TurnFlagment;
    private Vector3 Enemy_DefaultTransform = new Vector3();

    private Animator test_animator;

    private float ActionTime;
    /// <summary>
    /// 0 idle and flip input, 1 delivering hits, 2 scheduling removal, 3 waiting to return to idle.
    /// </summary>
    private int ActionFlag;
    private float AnimationLength;
    /// <summary>
    /// Seconds added to the reaction clip length before the return to idle, converted to frames at
    /// 30.
    /// </summary>
    public float Return_Time;

    //공격당하는 사람의 액션타입(0 : 몸통 때림, 1: 머리 때림)
    public int DamageActionType;
    public bool Random_Effect_Position;

    public int Number_of_Hit;

    /// <summary>
    /// Frame of each hit after the first, in ActionTime ticks, compared for exact equality.
    /// </summary>
    public float[] Combo;
    private int Combo_Max;



    Vector3 Set_Effect_TransForm()
    {
        return this.GetComponent<Transform>().localPosition;
    }

    GameObject Make_Instans(GameObject InitPrefab, Vector3 InitTransForm, Vector3 offset_angle, Vector3 offset_scale)
    {
        GameObject Make;
        if (InitPrefab == null)
            return null;
        // Picks a new offset within ±1 on x and y for each hit; otherwise the inspector
        // HitEffect_Random_pos is used as is.
        if (Random_Effect_Position == true)
        {
            HitEffect_Random_pos = new Vector3(1.0f * Random.Range(-1.0f, 1.0f), 1.0f * Random.Range(-1.0f, 1.0f), 0.0f);
        }
        // HitEffect_offset_pos is already in the caller's argument.
        Make = Instantiate(InitPrefab, InitTransForm + HitEffect_Random_pos, Quaternion.identity) as GameObject;

        Make.transform.eulerAngles = offset_angle;
        Make.transform.localScale = offset_scale;
        // The rotation set here replaces the eulerAngles assignment above.
        if (TurnFlagment == true)
        {
            // Turned about y on top of offset_angle, to face the other way.
            Make.transform.rotation = Quaternion.Euler(0, 180, 0) * Quaternion.Euler(offset_angle);
        }
        else
        {
            Make.transform.rotation = Quaternion.Euler(offset_angle);
        }
        return Make;
    }



    // Use this for initialization
    void Start()
    {
        Enemy_DefaultTransform = Enemy_PresetPosition;
        test_animator = GetComponentInChildren<Animator>();
        HitEffect_Transform = Set_Effect_TransForm();

        ActionFlag = 0;
    }

    // Update is called once per frame 
    void Update()
    {
        if (Input.GetKeyDown(Start_Key))
        {
            ActionFlag = 1;
            // Combo_Max still holds the previous run's size, and it is 0 before the first press,
            // so that press skips the loop.
            for (int i = 0; i < Combo_Max; i++)
            {
                if (Prefab_HitEffect_Clone[i] != null)
                {
                    Destroy(Prefab_HitEffect_Clone[i]);

                }
            }
            ActionTime = 0;
            test_animator.CrossFade("idle", 0.01f);
            this.transform.localPosition = Enemy_DefaultTransform;
            HitEffect_Flag = true;
            Number_of_Hit = 0;
            // Combo.Length is re-read on each press, so the slots match the current Combo.
            Prefab_HitEffect_Clone = new GameObject[Combo.Length + 1];
            Combo_Max = Combo.Length + 1;
        }

        switch (ActionFlag)
        {

            case 0:
                //적 힛트받을 방향으로 시선
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    // Mirrors the scale and the default position together and re-reads the effect
                    // origin from the new position.
                    if (TurnFlagment == false)
                    {
                        TurnFlagment = true;
                        Enemy_DefaultTransform.x *= -1.0f;
                        TurnScale_x = -1.0f;
                        this.transform.localScale = new Vector3(TurnScale_x, 1.0f, 1.0f);
                        this.transform.localPosition = Enemy_DefaultTransform;
                        HitEffect_Transform = Set_Effect_TransForm();
                    }
                }
                else if (Input.GetKeyDown(KeyCode.RightArrow) && TurnFlagment == true)
                {
                    TurnFlagment = false;
                    Enemy_DefaultTransform.x *= -1.0f;
                    TurnScale_x = 1.0f;
                    this.transform.localScale = new Vector3(TurnScale_x, 1.0f, 1.0f);
                    this.transform.localPosition = Enemy_DefaultTransform;
                    HitEffect_Transform = Set_Effect_TransForm();
                }
                break;

            case 1:
                //적 동작 변화 후 애니메이션 끝나는 시간
                if (Start_HitEffect_Frame == ActionTime)
                {
                    switch (DamageActionType)
                    {
                        case 0:
                            test_animator.CrossFade("receiving damage1", 0.01f);
                            break;
                        case 1:
                            test_animator.CrossFade("receiving damage2", 0.01f);
                            break;
                        default:
                            test_animator.CrossFade("receiving damage1", 0.01f);
                            break;
                    }
                    // Read after the crossfade, so AnimationLength uses the damage reaction.
                    AnimatorStateInfo tempInfo = test_animator.GetCurrentAnimatorStateInfo(0);
                    // In frames. Example: a 1 s clip with a Return_Time of 0.5 gives 45; later
                    // combo hits keep this value.
                    AnimationLength = tempInfo.length * 30.0f + Return_Time * 30.0f;
                    Prefab_HitEffect_Clone[Number_of_Hit] = Make_Instans(HitEffect_Prefab, this.HitEffect_Transform + HitEffect_offset_pos, HitEffect_offset_angle, HitEffect_offset_scale);
                    ++Number_of_Hit;
                    // With no combo, the run goes straight to removal, and ActionTime restarts so
                    // state 3 counts from this hit.
                    if (Combo.Length == 0)
                    {
                        ActionFlag = 2;
                        ActionTime = 0;
                    }

                }
                else if (Combo.Length > 0 && Number_of_Hit < Combo_Max && Number_of_Hit > 0)
                {
                    // Combo[n-1] is the frame of the hit in slot n. Example: with Combo {20, 35},
                    // Combo_Max is 3. Slot 0 hits at the start frame and slot 1 at 20 with
                    // damage1. Slot 2 at 35 is the last hit, so it plays damage2 and moves to
                    // state 2.
                    if (Combo[Number_of_Hit - 1] == ActionTime)
                    {
                        if (Number_of_Hit == Combo_Max - 1)
                        {
                            // The final argument restarts the clip from its beginning even if the
                            // same state is already playing.
                            test_animator.CrossFade("receiving damage2", 0.01f,0,0.0f);
                        }
                        else
                        {
                            test_animator.CrossFade("receiving damage1", 0.01f, 0, 0.0f);
                        }
                        Prefab_HitEffect_Clone[Number_of_Hit] = Make_Instans(HitEffect_Prefab, this.HitEffect_Transform + HitEffect_offset_pos, HitEffect_offset_angle, HitEffect_offset_scale);
                        if (Number_of_Hit == Combo_Max - 1)
                        {
                            HitEffect_Flag = false;
                            ActionFlag = 2;
                            ActionTime = 0;
                        }
                        else
                        {
                            ++Number_of_Hit;
                        }
                    }
                }

                break;

            case 2:
                // Each slot's delay, counted from now, is its hit frame in seconds, plus the clip
                // length when there is an Animator, plus HitEffect_remove_delay_Sec. Example: slot
                // 1 at Combo[0] = 30 with a 0.5 s clip and a 1 s extra is removed 2.5 s later.
                for (int i = 0; i < Combo_Max; i++)
                {
                    // A missing prefab leaves the slot null: nothing to remove.
                    if (Prefab_HitEffect_Clone[i] == null)
                        continue;
                    Animator animator = Prefab_HitEffect_Clone[i].GetComponent<Animator>();
                    if (animator != null)
                    {
                        float length = animator.GetCurrentAnimatorStateInfo(0).length;
                        if (i > 0)
                        {
                            // With an Animator the delay includes its clip length.
                            Destroy(Prefab_HitEffect_Clone[i], Combo[i - 1] / 30.0f + length + HitEffect_remove_delay_Sec);
                        }
                        else
                        {
                            Destroy(Prefab_HitEffect_Clone[i], Start_HitEffect_Frame / 30.0f + length + HitEffect_remove_delay_Sec);
                        }
                    }
                    else if (i > 0)
                    {
                        Destroy(Prefab_HitEffect_Clone[i], Combo[i - 1] / 30.0f + HitEffect_remove_delay_Sec);
                    }
                    else
                    {
                        Destroy(Prefab_HitEffect_Clone[i], Start_HitEffect_Frame / 30.0f + HitEffect_remove_delay_Sec);
                    }
                }
                ActionFlag = 3;
                // Runs the idle-return check in the same tick.
                goto case 3;
            case 3:
                if (ActionTime >= AnimationLength)
                {
                    test_animator.CrossFade("idle", 0.01f);
                    this.transform.localPosition = Enemy_DefaultTransform;
                    ActionFlag = 0;
                }
                break;
            default:
                break;
        }

        // Counts ticks in every state; it is reset at the press and again on entering state 2.
        ActionTime++;


    }
}
