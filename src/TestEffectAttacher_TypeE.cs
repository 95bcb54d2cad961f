/*
 * Previews an attack frame by frame. Pressing Attach_Key resets everything, plays Test_Animation
 * and optionally Test_Animation2, and spawns an aura, timed effects and projectiles at the frames
 * their entries name. Each Update ticks the player, aura, effects, projectiles and camera in that
 * order, then adds one to ActionTime, the shared counter that every Start/End frame is compared
 * against. Effects and projectiles keep parallel per-entry arrays sized in Start and advanced by
 * small integer state machines. TurnFlagment holds the facing: a flip mirrors offsets, velocities
 * and clone scales. The camera eases its orthographic size toward a target that Init sets and the
 * return to idle resets.
 */
using UnityEngine;

public class TestEffectAttacher_TypeE : MonoBehaviour
{
    public AnimationClip Test_Animation;
    public AnimationClip Test_Animation2;
    /// <summary>
    /// Compared for exact equality with ActionTime, which counts whole ticks from 0 after Init, so
    /// a fractional value never starts the second clip.
    /// </summary>
    public float Start_Animation2_Frame;

    public GameObject Effect_Aura_Prefab;
    public float Start_Aura_Effect_Frame;
    /// <summary>
    /// A value of 0 keeps the aura in state 1, where it stays until the next Init destroys it.
    /// </summary>
    public float End_Aura_Effect_Frame;
    private GameObject Prefab_Aura_Clone;
    private bool Set_Aura;
    /// <summary>
    /// 0 waits to spawn, 1 has spawned, 2 waits for End_Aura_Effect_Frame, 3 is finished; only Init
    /// moves it back to 0.
    /// </summary>
    private int Aura_State;

    //Player 이펙트 설정값
    public Data[] Effect;
    /// <summary>
    /// Parallel per-entry state for Effect, all indexed by the same i and sized in Start from
    /// Effect.Length.
    /// </summary>
    private GameObject[] E_Prefab_Clone;
    private bool[] E_Set_Effect;
    private Vector3[] E_Transform;
    /// <summary>
    /// E_Length is in frames (layer 0 state length in seconds times 30), and E_Time counts ticks
    /// since the clone spawned.
    /// </summary>
    private float[] E_Length;
    private float[] E_Time;
    private float[] E_remove_delay_Sec;
    /// <summary>
    /// 0 finished, 1 waiting for Start_Frame, 2 running until End_Frame, 3 playing End until E_Time
    /// reaches E_Length, 4 running with no end frame.
    /// </summary>
    private int[] E_State;


    //Player2 이펙트 설정값
    public Data_P[] MyProjectile;
    /// <summary>
    /// Parallel per-entry state for MyProjectile, sized in Start; P_State uses 0 removed, 1
    /// waiting, 2 moving until End_Frame, 4 moving with no end.
    /// </summary>
    private GameObject[] P_Prefab_Clone;
    private bool[] P_Set_Effect;
    private Vector3[] P_Transform;
    /// <summary>
    /// Per-tick velocity for non-homing projectiles, reset from Start_Velocity and increased by
    /// Acceleration every tick.
    /// </summary>
    private float[] P_Move_X;
    private float[] P_Move_Y;
    private float[] P_Length;
    private float[] P_remove_delay_Sec;
    private int[] P_State;

    //Prefab set location
    private float[] P_CurrentAngle;
    /// <summary>
    /// Together with P_CurrentAngle, the heading in degrees and the speed of homing projectiles;
    /// velocity is rebuilt from these two on every tick.
    /// </summary>
    private float[] P_CurrentVel_X;
    private float[] P_CurrentVel_Y;
    private float[] P_Speed;


    //Camera Function
    private Camera Test_Camera;
    private float Target_CameraSize;
    private float Default_CameraSize;

    /// <summary>
    /// False in the starting facing (x scale -1, set in Start); true after LeftArrow has flipped
    /// the player to scale (1,1,1).
    /// </summary>
    private bool TurnFlagment;


    public KeyCode Attach_Key = KeyCode.P;

    private Animator test_animator;
    private string Animation_Name;

    /// <summary>
    /// Reset to 0 by Init and incremented once at the end of every Update; every frame field is
    /// measured in these ticks.
    /// </summary>
    private float ActionTime;
    /// <summary>
    /// True while an action plays; the arrow-key flip is accepted only while it is false.
    /// </summary>
    private bool ActionFlag;
    /// <summary>
    /// In frames at 30 per second: a 2 s clip gives 60.
    /// </summary>
    private float AnimationLength;
    public bool Return_idle = true;
    private bool Player_Anim2;
    private float Player_AnimTime;

    private float Aura_remove_delay_Sec = 0.5f;
    //Player Aura 값
    public bool Aura_available = true;
    private Vector3 Aura_Transform = new Vector3();
    private Vector3 Aura_Rotate = new Vector3();

    /// <summary>
    /// Added to the default size to form the Init target; -0.5 zooms in by half a unit.
    /// </summary>
    public float _OrthographicSize_float = -0.5f;
    private Vector3 Effect_Transform = new Vector3();

    void Awake() //최초
    {
        // Keeps this object, with its spawned-clone bookkeeping, alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Caches the player's local position in Effect_Transform and returns it; every spawn and the
    /// aura's follow step use it.
    /// </summary>
    Vector3 Set_Effect_TransForm()
    {
        Effect_Transform = this.transform.localPosition;

        return Effect_Transform;
    }

    /// <summary>
    /// Returns null for a null prefab. Otherwise it instantiates with no rotation and then
    /// overwrites the clone's Euler angles and local scale with the given offsets.
    /// </summary>
    GameObject Make_Effect(GameObject InitPrefab, Vector3 InitTransForm, Vector3 offset_angle, Vector3 offset_scale)
    {
        GameObject Make = null;
        if (InitPrefab == null)
            return null;

        Make = Instantiate(InitPrefab, InitTransForm, Quaternion.identity) as GameObject;

        Make.transform.eulerAngles = offset_angle;
        Make.transform.localScale = offset_scale;

        return Make;
    }

    void Start()
    {
        // Needs a camera tagged MainCamera; its starting size becomes the default the zoom returns
        // to.
        Test_Camera = Camera.main;
        Default_CameraSize = Test_Camera.orthographicSize;
        Target_CameraSize = Default_CameraSize;
        TurnFlagment = false;
        // Init and every tick index these arrays with Effect.Length and MyProjectile.Length, so
        // both inspector arrays must keep the sizes they had when Start ran.
        E_Prefab_Clone = new GameObject[Effect.Length];
        E_Set_Effect = new bool[Effect.Length];
        E_Transform = new Vector3[Effect.Length];
        E_Length = new float[Effect.Length];
        E_Time = new float[Effect.Length];
        E_remove_delay_Sec = new float[Effect.Length];
        E_State = new int[Effect.Length];

        P_Prefab_Clone = new GameObject[MyProjectile.Length];
        P_Set_Effect = new bool[MyProjectile.Length];
        P_Transform = new Vector3[MyProjectile.Length];
        P_Length = new float[MyProjectile.Length];
        P_remove_delay_Sec = new float[MyProjectile.Length];
        P_State = new int[MyProjectile.Length];

        P_Move_X = new float[MyProjectile.Length];
        P_Move_Y = new float[MyProjectile.Length];

        P_CurrentAngle = new float[MyProjectile.Length];
        P_CurrentVel_X = new float[MyProjectile.Length];
        P_CurrentVel_Y = new float[MyProjectile.Length];
        P_Speed = new float[MyProjectile.Length];

        // Starting facing, which matches TurnFlagment being false.
        transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);

        for (int i = 0; i < Effect.Length; i++)
        {
            // Seconds an effect lingers after its End playback has counted down.
            E_remove_delay_Sec[i] = 1.0f;
        }

        for (int i = 0; i < MyProjectile.Length; i++)
        {
            P_Move_X[i] = MyProjectile[i].Start_Velocity.x;
            P_Move_Y[i] = MyProjectile[i].Start_Velocity.y;
            // Seconds a projectile lingers after its End_Frame.
            P_remove_delay_Sec[i] = 0.2f;
            P_CurrentAngle[i] = MyProjectile[i].offset_angle.z;
            P_CurrentVel_X[i] = MyProjectile[i].Start_Velocity.x;
            P_CurrentVel_Y[i] = MyProjectile[i].Start_Velocity.y;
            P_Speed[i] = MyProjectile[i].HommingSpeed_start;
        }
    }

    void Init()
    {
        // Restarts the action, and with it the frame counter that all spawn and end checks compare
        // against.
        ActionFlag = true;
        ActionTime = 0;
        Player_Anim2 = false;

        // Destroys the previous run's clones first, so repeated key presses do not stack copies.
        if (Prefab_Aura_Clone != null)
        {
            Destroy(Prefab_Aura_Clone);
            Prefab_Aura_Clone = null;
        }

        Set_Aura = true;
        Aura_State = 0;

        for (int i = 0; i < Effect.Length; i++)
        {
            if (E_Prefab_Clone[i] != null)
            {
                Destroy(E_Prefab_Clone[i]);
                E_Prefab_Clone[i] = null;
            }
            E_Set_Effect[i] = true;
            // E_Time is set to 0 again at spawn; here every entry is only re-armed to state 1.
            E_Time[i] = 1.0f;
            E_State[i] = 1;
        }
        for (int i = 0; i < MyProjectile.Length; i++)
        {
            if (P_Prefab_Clone[i] != null)
            {
                Destroy(P_Prefab_Clone[i]);
                P_Prefab_Clone[i] = null;
            }
            // Start_Velocity already carries any flip negation, so motion restarts in the current
            // facing.
            P_Move_X[i] = MyProjectile[i].Start_Velocity.x;
            P_Move_Y[i] = MyProjectile[i].Start_Velocity.y;
            P_Set_Effect[i] = true;
            P_CurrentAngle[i] = MyProjectile[i].offset_angle.z;
            P_CurrentVel_X[i] = MyProjectile[i].Start_Velocity.x;
            P_CurrentVel_Y[i] = MyProjectile[i].Start_Velocity.y;
            P_Speed[i] = MyProjectile[i].HommingSpeed_start;
            Player_AnimTime = 0;
            P_State[i] = 1;
        }

        if (Test_Animation != null)
        {
            // The Animator is found in children. The clip length is converted to frames so it can
            // be compared with Player_AnimTime, which also counts ticks.
            test_animator = GetComponentInChildren<Animator>();
            Animation_Name = Test_Animation.name;
            test_animator.CrossFade(Animation_Name, 0.01f);
            AnimationLength = Test_Animation.length * 30.0f;
            Player_AnimTime = 0;
        }

        // The target comes from the default size, so a restart during a zoom aims at the same size.
        // The camera then eases from the default size toward it.
        Target_CameraSize = Default_CameraSize + _OrthographicSize_float;
        Test_Camera.orthographicSize = Default_CameraSize;
    }

    void Update()
    {
        // Player_Function runs first, so a key press calls Init before the others tick. An entry
        // whose Start_Frame is 0 therefore spawns on the press frame, because ActionTime is only
        // incremented after all five calls.
        Player_Function();

        Aura_Effect_Function();

        NormalEffect_Function();

        Projectaile_Function();

        Camera_Function();

        ActionTime++;
    }

    //플레이어 함수
    void Player_Function()
    {
        // Any press restarts, even mid-action.
        if (Input.GetKeyDown(Attach_Key))
        {
            Init();
        }


        //플레이어 좌우반전
        if (ActionFlag != true)
        {
            // Each flip negates offset_pos.x, Start_Velocity.x and Acceleration.x in the inspector
            // data itself, so two opposite flips restore the original values.
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                // Checking TurnFlagment makes a repeated LeftArrow a no-op.
                if (TurnFlagment == false)
                {
                    transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);


                    for (int i = 0; i < Effect.Length; i++)
                    {
                        float tempPos = Effect[i].offset_pos.x * -1.0f;
                        Effect[i].offset_pos.x = tempPos;
                    }

                    for (int i = 0; i < MyProjectile.Length; i++)
                    {
                        float tempPos = MyProjectile[i].offset_pos.x * -1.0f;
                        MyProjectile[i].offset_pos.x = tempPos;
                        MyProjectile[i].Start_Velocity.x *= -1.0f;
                        MyProjectile[i].Acceleration.x *= -1.0f;
                    }

                    TurnFlagment = true;
                }

            }
            else if (Input.GetKeyDown(KeyCode.RightArrow) && TurnFlagment == true)
            {
                transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);

                for (int i = 0; i < Effect.Length; i++)
                {
                    float tempPos = Effect[i].offset_pos.x * -1.0f;
                    Effect[i].offset_pos.x = tempPos;
                }

                for (int i = 0; i < MyProjectile.Length; i++)
                {
                    float tempPos = MyProjectile[i].offset_pos.x * -1.0f;
                    MyProjectile[i].offset_pos.x = tempPos;
                    MyProjectile[i].Start_Velocity.x *= -1.0f;
                    MyProjectile[i].Acceleration.x *= -1.0f;
                }

                TurnFlagment = false;
            }
        }
        else if (Test_Animation2 != null && Player_Anim2 == false)
        {

            // Runs while the action plays and the second clip has not started. Until it starts,
            // the idle-return branch below is skipped.
            if (ActionTime == Start_Animation2_Frame)
            {
                test_animator = GetComponentInChildren<Animator>();
                Animation_Name = Test_Animation2.name;
                test_animator.CrossFade(Animation_Name, 0.01f);
                AnimationLength = Test_Animation2.length * 30.0f;
                Player_Anim2 = true;
                Player_AnimTime = 0;
            }

        }
        else if (Return_idle == true)
        {
            // Player_AnimTime counts ticks since the latest clip started. When it reaches
            // AnimationLength, the player returns to idle, the action ends and the camera target
            // goes back to default.
            if (Player_AnimTime >= AnimationLength)
            {
                test_animator.CrossFade("idle", 0.0f);
                ActionFlag = false;
                Target_CameraSize = Default_CameraSize;
            }
            Player_AnimTime++;

        }
    }

    //외각 이펙트 함수
    void Aura_Effect_Function()
    {
        // Set_Aura becomes false once the removal is scheduled, which also stops the follow step
        // at the end.
        if (Aura_available == true && Set_Aura == true)
        {
            switch (Aura_State)
            {

                case 0:
                    // Spawns only on the exact start frame, mirrored on x when the player is
                    // flipped; Aura_Rotate is never changed from zero.
                    if (Prefab_Aura_Clone == null && ActionTime == Start_Aura_Effect_Frame)
                    {
                        Aura_Transform = Set_Effect_TransForm();
                        Vector3 temp_scale = new Vector3(1.0f, 1.0f, 1.0f);
                        if (TurnFlagment == true)
                        {
                            temp_scale = new Vector3(-1.0f, 1.0f, 1.0f);
                        }
                        else
                        {
                            temp_scale = new Vector3(1.0f, 1.0f, 1.0f);
                        }
                        Prefab_Aura_Clone = Make_Effect(Effect_Aura_Prefab, Aura_Transform, Aura_Rotate, temp_scale);
                        // With a null prefab the state stays 0, and since the start frame has
                        // passed it never spawns this run.
                        if (Prefab_Aura_Clone != null)
                            Aura_State = 1;
                    }
                    break;

                case 1:
                    // With an end frame set, the state advances at once and goto runs state 2 in
                    // the same tick.
                    if (End_Aura_Effect_Frame != 0)
                    {
                        Aura_State = 2;
                        goto case 2;
                    }
                    break;
                case 2:
                    // An aura without an Animator takes the else path and is removed at once.
                    Animator tempAnim = Prefab_Aura_Clone.GetComponent<Animator>();
                    if (tempAnim != null && End_Aura_Effect_Frame != 0)
                    {
                        // At the end frame it crossfades to the clone's End state and schedules
                        // removal after layer 0's current state length in seconds plus
                        // Aura_remove_delay_Sec.
                        if (ActionTime >= End_Aura_Effect_Frame)
                        {
                            tempAnim.CrossFade("End", 0.01f);
                            float length = tempAnim.GetCurrentAnimatorStateInfo(0).length;
                            Destroy(Prefab_Aura_Clone, length + Aura_remove_delay_Sec);
                            Set_Aura = false;
                            Aura_State = 3;
                        }
                    }
                    else
                    {
                        float length = tempAnim != null ? tempAnim.GetCurrentAnimatorStateInfo(0).length : 0.0f;
                        Destroy(Prefab_Aura_Clone, length);
                        Set_Aura = false;
                        Aura_State = 3;
                    }
                    break;
                case 3:
                    break;

                default:

                    break;

            }

            // While active, the aura is moved to the player's local position every tick.
            if (Prefab_Aura_Clone != null)
            {
                Prefab_Aura_Clone.transform.localPosition = Set_Effect_TransForm();
            }
        }
    }

    //이펙트 함수
    void NormalEffect_Function()
    {
        for (int i = 0; i < Effect.Length; ++i)
        {

            switch (E_State[i])
            {
                case 0:
                    break;

                case 1:
                    // Spawns on the exact Start_Frame and starts E_Time from 0.
                    if (E_Prefab_Clone[i] == null && ActionTime == Effect[i].Start_Frame)
                    {
                        E_Transform[i] = Set_Effect_TransForm();
                        E_Time[i] = 0.0f;
                        Vector3 temp_rotate = new Vector3(0.0f, 0.0f, 0.0f) + Effect[i].offset_angle;
                        Vector3 temp_scale = new Vector3(1.0f, 1.0f, 1.0f);
                        if (TurnFlagment == true)
                        {
                            temp_scale = Vector3.Scale(new Vector3(-1.0f, 1.0f, 1.0f), new Vector3(1.0f, 1.0f, 1.0f) + Effect[i].offset_scale);
                        }
                        else
                        {
                            temp_scale = new Vector3(1.0f, 1.0f, 1.0f) + Effect[i].offset_scale;
                        }

                        // Scale is (1,1,1) plus offset_scale, mirrored on x when flipped, so an
                        // offset_scale of zero keeps the clone at unit size.
                        E_Prefab_Clone[i] = Make_Effect(Effect[i].Prefab, E_Transform[i] + Effect[i].offset_pos, temp_rotate, temp_scale);

                        // A nonzero End_Frame waits for it in state 2. A zero End_Frame goes to
                        // state 4, which has no exit, so that clone stays until the next Init
                        // destroys it.
                        if (Effect[i].End_Frame != 0)
                        {
                            E_State[i] = 2;
                        }
                        else
                        {
                            Animator animator = E_Prefab_Clone[i].GetComponent<Animator>();
                            AnimatorStateInfo stateinfo = animator.GetCurrentAnimatorStateInfo(0);

                            E_Length[i] = stateinfo.length * 30;
                            E_State[i] = 4;
                        }

                    }
                    break;

                case 2:
                    // E_Time counts from the spawn, not from End. Example: spawned at frame 10
                    // with End_Frame 40 and a 1.5 s state (45 frames), removal is scheduled at
                    // frame 56, then takes E_remove_delay_Sec more.
                    if (ActionTime >= Effect[i].End_Frame)
                    {
                        Animator animator = E_Prefab_Clone[i].GetComponent<Animator>();
                        AnimatorStateInfo stateinfo = animator.GetCurrentAnimatorStateInfo(0);
                        animator.CrossFade("End", 0.01f);
                        E_Length[i] = stateinfo.length * 30;
                        E_State[i] = 3;
                    }

                    E_Time[i]++;
                    if (Effect[i].AttacheToWeapon)
                    {
                        // A weapon-attached effect is placed each tick at the weapon anchor plus
                        // offset_pos.
                        E_Prefab_Clone[i].transform.position = Attach_Weapon(E_Prefab_Clone[i], Effect[i].offset_pos);
                    }
                    break;

                case 3:
                    if (E_Time[i] >= E_Length[i])
                    {
                        // Destroy is delayed, so the attach step below can still move the clone
                        // this tick.
                        Destroy(E_Prefab_Clone[i], E_remove_delay_Sec[i]);
                        E_Set_Effect[i] = false;
                        E_State[i] = 0;
                    }
                    if (Effect[i].AttacheToWeapon)
                    {
                        E_Prefab_Clone[i].transform.position = Attach_Weapon(E_Prefab_Clone[i], Effect[i].offset_pos);
                    }
                    E_Time[i]++;
                    break;

                case 4:
                    if (Effect[i].AttacheToWeapon)
                    {
                        E_Prefab_Clone[i].transform.position = Attach_Weapon(E_Prefab_Clone[i], Effect[i].offset_pos);
                    }
                    break;

                default:
                    break;
            }

        }
    }

    //Projectaile 함수
    void Projectaile_Function()
    {
        for (int i = 0; i < MyProjectile.Length; ++i)
        {

            switch (P_State[i])
            {
                case 0:
                    break;

                case 1:
                    // Spawns on the exact Start_Frame, mirrored on x when flipped; after spawning,
                    // Move_Projectile alone drives its position.
                    if (P_Prefab_Clone[i] == null && ActionTime == MyProjectile[i].Start_Frame)
                    {
                        P_Transform[i] = Set_Effect_TransForm();
                        Vector3 temp_rotate = new Vector3(0.0f, 0.0f, 0.0f) + MyProjectile[i].offset_angle;
                        Vector3 temp_scale = new Vector3(1.0f, 1.0f, 1.0f);
                        if (TurnFlagment == true)
                        {
                            temp_scale = Vector3.Scale(new Vector3(-1.0f, 1.0f, 1.0f), new Vector3(1.0f, 1.0f, 1.0f) + MyProjectile[i].offset_scale);
                        }
                        else
                        {
                            temp_scale = new Vector3(1.0f, 1.0f, 1.0f) + MyProjectile[i].offset_scale;
                        }

                        P_Prefab_Clone[i] = Make_Effect(MyProjectile[i].Prefab, P_Transform[i] + MyProjectile[i].offset_pos, temp_rotate, temp_scale);

                        // Weapon attachment applies only to the spawn position here.
                        if (MyProjectile[i].AttacheToWeapon)
                        {
                            P_Prefab_Clone[i].transform.position = Attach_Weapon(P_Prefab_Clone[i], MyProjectile[i].offset_pos);
                        }


                        // A nonzero End_Frame removes the projectile at that frame. A zero
                        // End_Frame goes to state 4, which moves it until the next Init.
                        if (MyProjectile[i].End_Frame != 0)
                        {
                            P_State[i] = 2;
                        }
                        else
                        {
                            Animator animator = P_Prefab_Clone[i].GetComponent<Animator>();
                            AnimatorStateInfo stateinfo = animator.GetCurrentAnimatorStateInfo(0);

                            P_Length[i] = stateinfo.length * 30;
                            P_State[i] = 4;
                        }

                    }
                    break;

                case 2:
                    if (ActionTime >= MyProjectile[i].End_Frame)
                    {
                        // Removal is delayed by P_remove_delay_Sec, so the move below still
                        // applies this tick.
                        Destroy(P_Prefab_Clone[i], P_remove_delay_Sec[i]);
                        P_State[i] = 0;
                    }
                    Move_Projectile(i);
                    break;

                case 4:
                    Move_Projectile(i);
                    break;

                default:

                    break;
            }
        }
    }

    /// <summary>
    /// Moves one projectile by one tick, in world units per tick with no frame-time scaling.
    /// </summary>
    void Move_Projectile(int x)
    {
        if (MyProjectile[x].Homming)
        {
            // Homing turns the heading toward HommingTarget by 7.5 degrees per tick. Example:
            // heading 0 with the target at 30 goes 7.5, 15, 22.5, 30. A remaining gap under 7.5
            // degrees is left as is. The rotation is applied before the angle update, so the
            // visual heading trails by one tick.
            float temp_AngleStep = 7.5f;
            float front_x = P_Prefab_Clone[x].transform.position.x;
            float front_y = P_Prefab_Clone[x].transform.position.y;
            float diff_x = MyProjectile[x].HommingTarget.x - front_x;
            float diff_y = MyProjectile[x].HommingTarget.y - front_y;
            float temp_angle_toTarget = Mathf.Atan2(diff_y, diff_x) * Mathf.Rad2Deg;

            P_Prefab_Clone[x].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, P_CurrentAngle[x]));
            float tempAngle = Mathf.DeltaAngle(P_CurrentAngle[x], temp_angle_toTarget);

            if (Mathf.Abs(tempAngle) < temp_AngleStep)
            {

            }
            else if (tempAngle > 0)
            {
                P_CurrentAngle[x] += temp_AngleStep;
            }
            else
            {
                P_CurrentAngle[x] -= temp_AngleStep;
            }


            // Speed moves 0.05 per tick toward HommingSpeed, starting from HommingSpeed_start.
            if (P_Speed[x] > MyProjectile[x].HommingSpeed)
            {
                P_Speed[x] -= 0.05f;
            }
            else if (P_Speed[x] < MyProjectile[x].HommingSpeed)
            {
                P_Speed[x] += 0.05f;
            }
            else
            {

            }

            P_CurrentVel_X[x] = Mathf.Cos(Mathf.Deg2Rad * P_CurrentAngle[x]) * P_Speed[x];
            P_CurrentVel_Y[x] = Mathf.Sin(Mathf.Deg2Rad * P_CurrentAngle[x]) * P_Speed[x];

            float move_x = P_Prefab_Clone[x].transform.position.x + P_CurrentVel_X[x];
            float move_y = P_Prefab_Clone[x].transform.position.y + P_CurrentVel_Y[x];
            P_Prefab_Clone[x].transform.localPosition = new Vector3(move_x, move_y, MyProjectile[x].offset_pos.z);

        }
        else
        {
            // Acceleration is added before the move, so the first step is Start_Velocity plus one
            // Acceleration. Example: 0.1 and 0.01 give steps of 0.11, 0.12, and so on; z is pinned
            // to 0.
            P_Move_X[x] += MyProjectile[x].Acceleration.x;
            P_Move_Y[x] += MyProjectile[x].Acceleration.y;
            float temp_x = P_Prefab_Clone[x].transform.position.x;
            float temp_y = P_Prefab_Clone[x].transform.position.y;
            temp_x += P_Move_X[x];
            temp_y += P_Move_Y[x];
            P_Prefab_Clone[x].transform.position = new Vector3(temp_x, temp_y, 0);
        }

    }

    //카메라 함수
    void Camera_Function()
    {
        // Steps 0.03 per tick toward the target and clamps on overshoot. Example: from 5 to 4.5,
        // sixteen steps reach 4.52 and the seventeenth clamps to 4.5.
        if (Test_Camera.orthographicSize > Target_CameraSize)
        {
            Test_Camera.orthographicSize -= 0.03f;
            if (Test_Camera.orthographicSize < Target_CameraSize)
            {
                Test_Camera.orthographicSize = Target_CameraSize;
            }
        }
        else if (Test_Camera.orthographicSize < Target_CameraSize)
        {
            Test_Camera.orthographicSize += 0.03f;
            if (Test_Camera.orthographicSize > Target_CameraSize)
            {
                Test_Camera.orthographicSize = Target_CameraSize;
            }
        }
    }

    //무기에 이펙트 부착
    Vector3 Attach_Weapon(GameObject EffObj, Vector3 EffPos)
    {
        // Returns the world position of the child at path root/center/effect under this transform,
        // plus EffPos; a null clone yields the origin.
        if (EffObj != null)
        {
            GameObject temp_weapon_pos_gameObject = transform.FindChild("root/center/effect").gameObject;
            Vector3 temp_pos = temp_weapon_pos_gameObject.transform.position;
            return temp_pos + EffPos;
        }

        return new Vector3(0.0f, 0.0f, 0.0f);
    }

    //동적할당할 구조체 설정부
    [System.Serializable]
    public struct Data
    {
        /// <summary>
        /// One timed effect: frames are ActionTime ticks, an End_Frame of 0 means no end, and
        /// offset_scale is added to (1,1,1).
        /// </summary>
        public GameObject Prefab;
        public bool AttacheToWeapon;

        public float Start_Frame;
        public float End_Frame;

        public Vector3 offset_pos;
        public Vector3 offset_angle;
        public Vector3 offset_scale;
    }
    [System.Serializable]
    public struct Data_P
    {
        /// <summary>
        /// One projectile: velocities and Acceleration are world units per tick, and Homming
        /// switches Move_Projectile to steering toward HommingTarget.
        /// </summary>
        public GameObject Prefab;
        public bool AttacheToWeapon;
        public bool Homming;

        public float Start_Frame;
        public float End_Frame;

        public Vector3 offset_pos;
        public Vector3 offset_angle;
        public Vector3 offset_scale;

        public Vector3 Start_Velocity;
        public Vector3 Max_Velocity;
        public Vector3 Acceleration;

        public Vector3 HommingTarget;
        public float HommingSpeed_start;
        public float HommingSpeed;
    }
}
