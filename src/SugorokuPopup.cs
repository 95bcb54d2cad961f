/*
 * Runs the Sugoroku board popup: Show builds one tile per cycle sequence, places the character on
 * LastSequence and lays out server-positioned widgets. A play press sends an execute request; a
 * free or gem-confirmed result sets the dice face and target slot, then a chain of animation
 * callbacks drives the turn: dice end, then one iTween hop per slot until the target or a wrap to
 * slot 0, then the get effect, the goal effect when on the goal slot, and finally the reward
 * popup. Touch is blocked through a collider while this runs. The close callback receives whether
 * any roll was played.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UserInfoRemote.Sugoroku;
using Sydaza;

public class SugorokuPopup : PopupGUINode
{
    public GameObject closeButton;
    public UITexture titleTexture;

    //top
    public GameObject dicePosObj;
    public GameObject playButton;
    public UITexture playBg;
    public GameObject deluxeRewardButton;
    public UITexture deluxeRewardBg;
    public UITexture durationTitle;
    public UILabel durationLabel;

    public UITexture bgTexture;
    public UITexture bgTableTexture;

    //Board
    public GameObject characterObj;
    public Transform board;

    public GameObject tilePrefab;

    public Animation titleAnimation;
    public Animator diceAnimator;

    public Animation goalAnimation;

    public GameObject getObj;
    public Animation getAnimator;
    public UISprite diceNumberSprite;

    public GameObject preventTouchCollider;

    /// <summary>
    /// Indexed by roll distance minus one, so only distances 1 to 6 have a face.
    /// </summary>
    private string[] diceNumbers = { "dice_1", "dice_2", "dice_3", "dice_4", "dice_5", "dice_6" };

    List<Transform> m_slots;
    /// <summary>
    /// Compared with slot indices; taken from the Sequence value of the first sequence entry.
    /// </summary>
    int m_goalSlot;
    /// <summary>
    /// Slot index where the current roll must end; equals LastSequence until a roll succeeds.
    /// </summary>
    int m_targetSlot;
    CycleModel m_currentCycle;
    List<RewardModel> m_currentRewards;
    bool m_hasPlayed = false;

    Action<bool> m_closeCallback;

    /// <summary>
    /// Maps the numeric ComponentId values sent with the cycle to the widgets they position or
    /// skin.
    /// </summary>
    enum ComponentId
    {
        Dice = 1,
        PlayButton = 2,
        DeluxeButton = 3,
        DurationTitle = 4,
        DurationText = 5,
        Title = 6,
       
    }

    /// <summary>
    /// Wires button and animation-end callbacks before any roll; Show is expected to have populated
    /// the board so the handlers find slots and a cycle.
    /// </summary>
    void Start()
    {
        EnableTouch(true);
        UIEventListener.Get(closeButton).onClick = (go) =>
        {
            Hide();

            if (m_closeCallback != null)
            {
                m_closeCallback(m_hasPlayed);
            }
        };
        UIEventListener.Get(deluxeRewardButton).onClick = (go) =>
        {
            ShowRewardDetails(0);
        };

        UIEventListener.Get(playButton).onClick = PlayClick;

        // The dice trigger also gets this popup as its target; the other triggers only receive
        // callbacks.
        QuestAnimTrigger endAnimTrigger = diceAnimator.GetComponent<QuestAnimTrigger>();
        endAnimTrigger.target = this.gameObject;
        endAnimTrigger.endAnimationCallback = OnDiceAnimationComplete;

        endAnimTrigger = getAnimator.GetComponent<QuestAnimTrigger>();
        endAnimTrigger.endAnimationCallback = OnGetAnimationComplete;

        endAnimTrigger = goalAnimation.GetComponent<QuestAnimTrigger>();
        endAnimTrigger.endAnimationCallback = OnGoalAnimationComplete;

        titleAnimation.gameObject.SetActive(true);

        // The first open of a day records the date, blocks touch and re-enables it only when the
        // title animation ends; later opens jump straight to the idle clip.
        if (!SugorokuCachedData.Instance.WasPlayTitleAnimation(System.DateTime.Now))
        {
            SugorokuCachedData.Instance.SetTitleAnimTime(System.DateTime.Now);
            endAnimTrigger = titleAnimation.GetComponent<QuestAnimTrigger>();
            endAnimTrigger.endAnimationCallback = OnTitleAnimationComplete;
            EnableTouch(false);
        }
        else
        {
            titleAnimation.Play("edge_gui_effect_title_animation_idle");
        }
    }

    /// <summary>
    /// Reads m_currentCycle, so it can run only after Show has set the cycle; components with an id
    /// outside the enum are ignored.
    /// </summary>
    void LoadDynamicContent()
    {
        foreach (var component in m_currentCycle.Components)
        {
            switch ((ComponentId)component.ComponentId)
            {
                case ComponentId.Dice:
                    GUIHelper.SetXYPosition(dicePosObj, component.LocationX, component.LocationY);
                    break;
                case ComponentId.PlayButton:
                    GUIHelper.SetXYPosition(playButton, component.LocationX, component.LocationY);
                    playBg.mainTexture =ExtraResourcesLoader.Load<Texture>("Textures/Sugoroku/GUI/" + component.Resource);
                    break;
                case ComponentId.DeluxeButton:
                    GUIHelper.SetXYPosition(deluxeRewardButton, component.LocationX, component.LocationY);
                    deluxeRewardBg.mainTexture = ExtraResourcesLoader.Load<Texture>("Textures/Sugoroku/GUI/" + component.Resource);
                    break;
                case ComponentId.DurationTitle:
                    GUIHelper.SetXYPosition(durationTitle.gameObject, component.LocationX, component.LocationY);
                    durationTitle.mainTexture = ExtraResourcesLoader.Load<Texture>("Textures/Sugoroku/GUI/" + component.Resource);
                    break;
                case ComponentId.DurationText:
                    GUIHelper.SetXYPosition(durationLabel.gameObject, component.LocationX, component.LocationY);
                    break;
                case ComponentId.Title:
                    titleTexture.mainTexture = ExtraResourcesLoader.Load<Texture>("Textures/Sugoroku/GUI/" + component.Resource);
                    break;
            }
        }
    }

    public void Show(CycleModel cycle, Action<bool> closeAction)
    {
        this.m_closeCallback = closeAction;
        m_currentCycle = cycle;
        // The target starts on the current slot, so no move is pending until a roll updates it.
        m_targetSlot = m_currentCycle.LastSequence;
        m_goalSlot = m_currentCycle.Sequences[0].Sequence;
        LoadDynamicContent();

        // Cycle dates arrive in milliseconds and are converted to seconds before the Unix time
        // conversion.
        DateTime fromDate = Utility.UnixTimeToUTCNoOffset(m_currentCycle.FromDate / 1000);
        DateTime toDate = Utility.UnixTimeToUTCNoOffset(m_currentCycle.ToDate / 1000);

        durationLabel.text = string.Format("{0} ~\n {1}", fromDate.ToString("MM/dd HH:mm"), toDate.ToString("MM/dd HH:mm"));

        bgTexture.mainTexture = ExtraResourcesLoader.Load<Texture>("Textures/Sugoroku/BGImages/bg-casino_" + cycle.BackgroundImageId);
        bgTableTexture.mainTexture = ExtraResourcesLoader.Load<Texture>("Textures/Sugoroku/BGImages/bg_table-casino_" + cycle.TableImageId);

        m_slots = new List<Transform>(cycle.Sequences.Count);
        // The prefab is activated only while cloning so the clones start active, then hidden again
        // afterwards.
        tilePrefab.SetActive(true);

        Vector3 scale = new Vector3(68, 68, 1);

        for (int i = 0; i < cycle.Sequences.Count; i++)
        {
            var seq = cycle.Sequences[i];
            var tile = (GameObject)Instantiate(tilePrefab);
            // The tile name is its index, which SlotClick parses back to open that slot's reward.
            tile.name = i.ToString();

            tile.transform.parent = board;
            GUIHelper.SetXYPosition(tile, seq.LocationX, seq.LocationY);
            GUIHelper.SetScale(tile, scale);
            tile.transform.localScale = scale;

            UITexture tex = tile.GetComponent<UITexture>();

            tex.mainTexture = ExtraResourcesLoader.Load<Texture>("Textures/Sugoroku/Tiles/" + seq.Resource);

            UIEventListener.Get(tile).onClick = SlotClick;

            m_slots.Add(tile.transform);
        }

        tilePrefab.SetActive(false);

        // LastSequence must be a valid index into the tiles just built.
        Vector3 pos = m_slots[m_currentCycle.LastSequence].position;
        pos.z = characterObj.transform.position.z;
        characterObj.transform.position = pos;

    }

    void PlayClick(GameObject go)
    {
        SendExecute(false);
    }

    void SlotClick(GameObject go)
    {
        int index = 0;
        if (int.TryParse(go.name, out index))
        {
            ShowRewardDetails(index);
        }
    }

    void EnableTouch(bool enable)
    {
        preventTouchCollider.gameObject.SetActive(!enable);
    }

    /// <summary>
    /// The gem-confirm flag is echoed to the callback through req, so the same handler serves free
    /// plays and paid replays.
    /// </summary>
    void SendExecute(bool useGem)
    {
        var request = new CycleExecuteRequest();
        var req = new CycleExecuteModel();
        req.UseGemConfirm = useGem;

        RemoteWrapper.PerformRequest<CycleExecuteModel, CycleExecuteModel>(request, req,
            (status, answer) =>
            {
                if (status.success)
                {
                    m_currentCycle.RemainFreeNum = answer.RemainFreeNum;
                    m_currentCycle.GemNum = answer.GemNum;
                    // Free play is available locally only while the server reports free rolls
                    // left.
                    m_currentCycle.IsFree = answer.RemainFreeNum > 0;
                    // A roll is animated only when the server marks it free or the player already
                    // confirmed gems; otherwise the player is offered a gem replay, whose
                    // confirmation re-sends with useGem true.
                    if (answer.IsFree || req.UseGemConfirm)
                    {
                        m_hasPlayed = true;
                        // Forward slots moved, wrapping around the board: with 10 slots, from 8 to
                        // 2 gives 2-8=-6, +10=4, so face dice_4 and target (8+4)%10=2.
                        int distance = (answer.LastSequence - m_currentCycle.LastSequence);

                        if (distance < 0)
                            distance = distance + m_slots.Count;

                        diceNumberSprite.spriteName = diceNumbers[distance - 1];

                        m_targetSlot = m_targetSlot + distance;
                        m_targetSlot = m_targetSlot%m_slots.Count;

                        if (!answer.IsFree)
                        {
                            // A paid roll's gem cost is subtracted from the local balance here; a
                            // free roll costs none, even when sent with UseGemConfirm.
                            UserData.Instance.Gems -= answer.GemNum;
                        }

                        // Kept for GetCurrentReward, which picks a reward by type after the walk
                        // stops.
                        m_currentRewards = answer.Rewards;

                        StartDiceAnimation();
                        // Touch stays blocked until the reward popup's close handler re-enables
                        // it.
                        EnableTouch(false);
                    }
                    else
                    {
                        var popup = Sydaza.GUIManager.Instance.LoadPopup<SugorokuConsumeGemPopup, SugorokuConsumeGemPopupLoader>("SugorokuConsumeGemPopup");
                        string description = string.Format(Localizer.Instance.Get("SUGOROKU_GEMS_TO_PLAY_AGAIN_Q_TXT"), m_currentCycle.GemNum);
                        popup.Show(m_currentCycle.NextFreeResetDate, description, () =>
                        {
                            ShowConfirmUseGemPopup();
                        });
                    }
                }
                else if(status.code == RemoteFeaturesCodes.SUGOROKU_ERROR_NOT_FREE)
                {
                    // This error code closes the board and reports it as played; other failures
                    // leave the popup open with no change.
                    Hide();

                    if (m_closeCallback != null)
                    {
                        m_closeCallback(true);
                    }
                }
            });
    }

    void ShowConfirmUseGemPopup()
    {
        var popup = Sydaza.GUIManager.Instance.LoadPopup<GearSummonPaidConfirmPopup, GearSummonPaidConfirmPopupLoader>("GearSummonPaidConfirmPopup");
        // A free roll shows a cost of 0; otherwise the cycle's current gem price.
        popup.SetDetails(
                    m_currentCycle.IsFree ? 0 : m_currentCycle.GemNum
            , Localizer.Instance.Get("SUGOROKU_PLAY_AGAIN_Q_TXT")
            , Localizer.Instance.Get("COMMON_POPUP_YES_BTN"));
        popup.OnClose = (bought) =>
        {
            if (bought)
            {
                SendExecute(true);
            }
        };
    }

    /// <summary>
    /// The deluxe button passes 0, and index 0 is shown with the second flag set.
    /// </summary>
    void ShowRewardDetails(int index)
    {
        Debug.Log("#### Show reward details: " + index);
        if (index < 0 || index > m_slots.Count)
            return;

        var popup = Sydaza.GUIManager.Instance.LoadPopup<SugorokuRewardContentPopup, SugorokuRewardContentPopupLoader>("SugorokuRewardContentPopup");
        // Reads Sequences, which Show built tiles from in the same order, so tile index and
        // sequence index match.
        popup.Show(m_currentCycle.Sequences[index].Reward, index == 0);
    }

    void StartDiceAnimation()
    {
        diceAnimator.gameObject.SetActive(true);
        diceAnimator.enabled = true;
    }

    void StartGetAnimation()
    {

        // Two chained tweens pulse the character: up to 1.2x over 0.1 s, then back to normal over
        // 0.2 s after a 0.1 s delay.
        iTween.ScaleTo(characterObj, iTween.Hash("scale", new Vector3(1.2f, 1.2f, 1.0f), "time", 0.1f, "easetype", "easeInOutCubic"));
        iTween.ScaleTo(characterObj, iTween.Hash("scale", Vector3.one, "time", 0.2f, "delay", 0.1f, "easetype", "easeOutQuad"));

        int pos = m_currentCycle.LastSequence;

        // The get effect is placed over the slot the character now stands on.
        GUIHelper.SetXYPosition(getObj, m_slots[pos].localPosition.x, m_slots[pos].localPosition.y);
        getObj.SetActive(true);
    }

    void MoveNext()
    {
        // Advances one slot per call; the tween's oncomplete either calls this again through
        // MoveNextWithCharacterAnimation or stops with StartGetAnimation.
        var pos1 = m_slots[m_currentCycle.LastSequence].position;
        m_currentCycle.LastSequence++;

        bool reachTarget = (m_currentCycle.LastSequence == m_targetSlot);

        // Passing the last slot wraps to 0 and always stops there: with 10 slots, from 8 toward
        // target 2 the walk stops at 0, and the reward popup later resumes it to 2.
        if (m_currentCycle.LastSequence == m_slots.Count)
        {
            m_currentCycle.LastSequence = 0;
            reachTarget = true;
        }

        Vector3 pos2 = m_slots[m_currentCycle.LastSequence].position;
        Vector3 posChar = characterObj.transform.position;
        pos1.z = pos2.z = posChar.z;

        // The oncomplete names are sent as messages to this object, so renaming those methods
        // breaks the walk.
        iTween.MoveTo(characterObj, iTween.Hash("path", new Vector3[] { pos1, GetMiddle(pos1, pos2), pos2 }, "time", 0.5f, "oncomplete", reachTarget ? "StartGetAnimation" : "MoveNextWithCharacterAnimation", "oncompleteparams", false, "oncompletetarget", this.gameObject));
    }

    void MoveNextWithCharacterAnimation()
    {
        // Plays the character's hop animation for every intermediate step before moving on.
        characterObj.animation.Play();
        MoveNext();
    }

    Vector3 GetMiddle(Vector3 pos1, Vector3 pos2)
    {
        Vector3 middle = pos1;
        middle.x = (pos1.x + pos2.x)/2;
        // Raises the midpoint by 0.14 in y so the three-point path arcs over the board; z comes
        // from pos1.
        middle.y = (pos1.y + pos2.y)/2 + 0.14f;
        return middle;
    }

    void OnDiceAnimationComplete()
    {
        // The animator is switched off so the dice does not replay before the next roll starts it.
        diceAnimator.enabled = false;
        MoveNext();
    }

    void OnTitleAnimationComplete()
    {
        EnableTouch(true);
    }

    void PlayGoalAnimation()
    {
        goalAnimation.gameObject.SetActive(true);
    }

    void OnGoalAnimationComplete()
    {
        // Hides the goal effect before the reward popup so it cannot replay behind it.
        goalAnimation.gameObject.SetActive(false);
        ShowRewardPopup();
    }

    void ShowRewardPopup()
    {
        // isGoal concerns the roll's target, while isReachTarget is false when the walk paused at
        // the wrap to slot 0.
        bool isGoal = (m_targetSlot == m_goalSlot);
        bool isReachTarget = (m_currentCycle.LastSequence == m_targetSlot);

        var popup = Sydaza.GUIManager.Instance.LoadPopup<SugorokuReceiveRewardPopup, SugorokuReceiveRewardPopupLoader>("SugorokuReceiveRewardPopup");
        var reward = GetCurrentReward();
        // Slots left past the target are passed as the distance to goal, or 0 at the goal: with 10
        // slots and target 7, 3.
        popup.Show(reward, m_currentCycle.GemNum, isGoal?0:m_slots.Count - m_targetSlot, isReachTarget, m_currentCycle.NextFreeResetDate, m_currentCycle.RemainFreeNum, onceMore =>
        {
            if (onceMore)
            {
                // At the goal a fresh roll is requested directly; elsewhere the player must first
                // confirm gems.
                if (isGoal)
                {
                    SendExecute(false);
                }
                else
                {
                    ShowConfirmUseGemPopup();
                }
            }
            else if(!isReachTarget)
            {
                // Resumes a walk paused at slot 0 toward the real target.
                MoveNext();
            }

            // Touch comes back only when the walk is done; while it continues the board stays
            // blocked.
            EnableTouch(isReachTarget);
        });
    }

    void OnGetAnimationComplete()
    {
        getObj.SetActive(false);

        // Landing on the goal slot plays the goal effect first, and its completion opens the
        // reward popup.
        bool reached = (m_currentCycle.LastSequence == m_goalSlot);
        if (reached)
        {
            PlayGoalAnimation();
        }
        else
        {
            ShowRewardPopup();
        }
    }

    RewardModel GetCurrentReward()
    {
        // Type 1 when the walk ended on a non-goal target; type 2 at the goal and also at a pause
        // on slot 0.
        int rewardType = m_currentCycle.LastSequence == m_targetSlot && m_targetSlot != m_goalSlot ? 1 : 2;
        foreach (RewardModel item in m_currentRewards)
        {
            if (item.Type == rewardType)
                return item;
        }

        // No reward of that type leaves the caller with null.
        Debug.LogError("### Can not find reward type: " + rewardType);
        return null;
    }
}
