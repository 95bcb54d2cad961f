/*
 * Gives game code one place to play, pause and stop sounds through the CriAtomController on the
 * object named CriSoundManager. Methods that reach CRIWARE first return when
 * GameSetting.UseCriWare is off, and the play methods also honour the BGM and SE switches in
 * PersistantSetting. Looping effects are kept in playbackBuff by playback id so callers can stop,
 * pause or resume them later, while music goes through the controller's CriAtomManager. The helper
 * methods map skill stage, weapon category, damage and monster size and type to sound names.
 */
using System.Collections.Generic;
using UnityEngine;
using Sydaza;

public class CriSoundManager : MonoSingleton<CriSoundManager>
{
    /// <summary>
    /// Members are passed as sound names through ToString; a name missing from the cue list is
    /// logged by CriAtomController.Play and not played.
    /// </summary>
    public enum SFX
    {
        // home
        home_01_se,
        home_02_se,
        home_03_se,
        home_05_se,
        //quest
        action_47_se,
        action_65_se,
        quest_01_se,
        quest_02_se,
        // map
        map_01_se,
        map_02_se,
        map_03_se,
        map_04_se,
        map_05_se,
        map_06_se,
        map_07_se,
        map_08_se,
        map_09_se,
        // book
        book_01_se,
        // common
        title_01_se,
        common_01_se,
        // gacha
        gacha_01_se,
        gacha_02_se,
        gacha_03_se,
        gacha_04_se,
    }

    public enum BGM
    {
        title_01_bgm,
        home_01_bgm,
        story_01_bgm,
        story_02_bgm,
        story_03_bgm,
        story_04_bgm,
        map_01_bgm,
        map_02_bgm,
        map_03_bgm,
        map_04_bgm,
        map_05_bgm,
    }

    private CriAtomController controller;

    /// <summary>
    /// Holds only loops started with isSfxLoop, keyed by playback id; entries leave only through
    /// StopPlayBack or StopAllPlayBack.
    /// </summary>
    private Dictionary<uint, CriAtomExPlayback> playbackBuff;

    /// <summary>
    /// When CriWare is off, controller and playbackBuff stay null, which is why each method that
    /// uses them checks UseCriWare first.
    /// </summary>
    protected override void Init()
    {
        if (!GameSetting.UseCriWare)
        {
            return;
        }
        // If no object has this name, Find returns null and the GetComponent call throws.
        this.controller = GameObject.Find("CriSoundManager").GetComponent<CriAtomController>();

        playbackBuff = new Dictionary<uint, CriAtomExPlayback>();
    }

    public void Load()
    {
        if (!GameSetting.UseCriWare)
        {
            return;
        }
        // Replaces the initial cue list with the full one; calls made after it has loaded return
        // early.
        this.controller.LoadFullCueList();
    }

    public void PlayBGM(string soundName)
    {
        if (!GameSetting.UseCriWare)
        {
            return;
        }
        if (!PersistantSetting.Instance.BGMEnable || string.IsNullOrEmpty(soundName))
        {
            return;
        }
        // The bgm source takes this only if the sound name contains bgm; any other name goes to
        // the sfx source.
        this.controller.Play(soundName);
    }

    /// <summary>
    /// Returns 0 unless a loop was recorded: when sound is off, the name is empty or unknown, or
    /// isSfxLoop is false. For example, Play("action_28_se", true) with playback id 7 stores entry
    /// 7 and returns 7.
    /// </summary>
    public uint Play(string soundName, bool isSfxLoop = false)
    {
        if (!GameSetting.UseCriWare)
        {
            return 0;
        }
        if (!PersistantSetting.Instance.SEEnable || string.IsNullOrEmpty(soundName))
        {
            return 0;
        }
        var playback = this.controller.Play(soundName);
        uint playbackId = 0;
        if (isSfxLoop && playback.HasValue)
        {
            playbackId = playback.Value.id;
            // Index assignment overwrites any entry that already has the same id.
            playbackBuff[playbackId] = playback.Value;
        }
        return playbackId;
    }

    public void StopMusic()
    {
        if (!GameSetting.UseCriWare)
        {
            return;
        }
        // Resumes before stopping, so no pause is left on the bgm source.
        this.controller.soundManager.Resume();
        this.controller.soundManager.Stop();
    }

    public void PauseMusic()
    {
        if (!GameSetting.UseCriWare)
        {
            return;
        }
        this.controller.soundManager.Pause();
    }

    public void ResumeMusic()
    {
        if (!GameSetting.UseCriWare)
        {
            return;
        }
        // With BGM disabled, paused music stays paused.
        if (!PersistantSetting.Instance.BGMEnable)
        {
            return;
        }
        this.controller.soundManager.Resume();
    }

    public string GetCurrentBGM()
    {
        if (!GameSetting.UseCriWare)
        {
            return string.Empty;
        }
        // This is the cue name that CriAtomManager.Play last assigned to the bgm source.
        return controller.soundManager.bgm.cueName;
    }


    /// <summary>
    /// 引数のIDのプレイバックを停止する
    /// </summary>
    /// <param name="playbackId">停止するプレイバックのID</param>
    /// <returns>停止に失敗した場合、引数で与えたIDを返す</returns>
    public uint StopPlayBack(uint playbackId)
    {
        if (!GameSetting.UseCriWare)
        {
            return 0;
        }
        // With 7 recorded, StopPlayBack(7) stops it and returns 0; with 7 unknown, it returns 7.
        // The caller can keep the result as its remaining id.
        if (playbackBuff.ContainsKey(playbackId))
        {
            playbackBuff[playbackId].Stop();
            playbackBuff.Remove(playbackId);
            return 0;
        }

        return playbackId;
    }

    public void StopAllPlayBack()
    {
        if (!GameSetting.UseCriWare)
        {
            return;
        }
        // Clear runs after the loop, because the dictionary must not change while it is being
        // enumerated.
        foreach (var pair in playbackBuff)
        {
            pair.Value.Stop();
        }
        playbackBuff.Clear();
    }

    public void PausePlayback()
    {
        if (!GameSetting.UseCriWare)
        {
            return;
        }
        // Pause and resume touch only the recorded loops; music and one-shot effects are left
        // alone.
        foreach (var id in playbackBuff.Keys)
        {
            if (!playbackBuff[id].IsPaused())
            {
                playbackBuff[id].Pause();
            }
        }
    }
    public void ResumePlayback()
    {
        if (!GameSetting.UseCriWare)
        {
            return;
        }
        foreach (var id in playbackBuff.Keys)
        {
            if (playbackBuff[id].IsPaused())
            {
                playbackBuff[id].Resume(CriAtomEx.ResumeMode.PausedPlayback);
            }
        }
    }


    /// <summary>
    /// Stages 0 to 4 map to the current avatar's voices _01 to _05. For example, stage 2 with an
    /// avatar id of 12 plays 12_03_voice. Any other stage plays nothing.
    /// </summary>
    public void PlayAttackVoice(int weaponSkillStage)
    {
        if (weaponSkillStage == 0)
        {
            Play(UserData.Instance.CurrentAvatar.GetId() + "_01_voice");
        }
        else if (weaponSkillStage == 1)
        {
            Play(UserData.Instance.CurrentAvatar.GetId() + "_02_voice");
        }
        else if (weaponSkillStage == 2)
        {
            Play(UserData.Instance.CurrentAvatar.GetId() + "_03_voice");
        }
        else if (weaponSkillStage == 3)
        {
            Play(UserData.Instance.CurrentAvatar.GetId() + "_04_voice");

        }
        else if (weaponSkillStage == 4)
        {
            Play(UserData.Instance.CurrentAvatar.GetId() + "_05_voice");
        }
    }

    /// <summary>
    /// Only unarmed, bashing and stabbing have a swing sound; other categories play nothing.
    /// </summary>
    public void PlayAttackSfx(GearData.GearCategory weaponCategory)
    {
        if (weaponCategory == GearData.GearCategory.WEAPON_START) // 武器なし
        {
            Play(SFX.action_65_se.ToString());
        }
        else if (weaponCategory == GearData.GearCategory.BASHING) // 打
        {
            Play("action_01_se");

        }
        else if (weaponCategory == GearData.GearCategory.STABBING) // 刺
        {
            Play("action_02_se");
        }
    }

    /// <summary>
    /// Within each category, hit sounds step by stage: unarmed uses action_12 to 16, bashing 17 to
    /// 21 and stabbing 22 to 26. For example, stage 3 with bashing plays action_20_se.
    /// </summary>
    public void PlayAttackHits(int weaponSkillStage, GearData.GearCategory weaponCategory)
    {
        if (weaponSkillStage == 0)  // スキル段階1
        {
            if (weaponCategory == GearData.GearCategory.WEAPON_START)  // 武器なし
            {
                Play("action_12_se");
            }
            else if (weaponCategory == GearData.GearCategory.BASHING)  // 打
            {
                Play("action_17_se");

            }
            else if (weaponCategory == GearData.GearCategory.STABBING)  // 刺
            {
                Play("action_22_se");
            }
        }
        else if (weaponSkillStage == 1) // スキル段階2
        {
            if (weaponCategory == GearData.GearCategory.WEAPON_START)  // 武器なし
            {
                Play("action_13_se");
            }
            else if (weaponCategory == GearData.GearCategory.BASHING)  // 打
            {
                Play("action_18_se");

            }
            else if (weaponCategory == GearData.GearCategory.STABBING)  // 刺
            {
                Play("action_23_se");
            }
        }
        else if (weaponSkillStage == 2) // スキル段階3
        {
            if (weaponCategory == GearData.GearCategory.WEAPON_START)  // 武器なし
            {
                Play("action_14_se");
            }
            else if (weaponCategory == GearData.GearCategory.BASHING)  // 打
            {
                Play("action_19_se");

            }
            else if (weaponCategory == GearData.GearCategory.STABBING)  // 刺
            {
                Play("action_24_se");
            }
        }
        else if (weaponSkillStage == 3)  // スキル段階4
        {
            if (weaponCategory == GearData.GearCategory.WEAPON_START)  // 武器なし
            {
                Play("action_15_se");
            }
            else if (weaponCategory == GearData.GearCategory.BASHING)  // 打
            {
                Play("action_20_se");

            }
            else if (weaponCategory == GearData.GearCategory.STABBING)  // 刺
            {
                Play("action_25_se");
            }
        }
        else if (weaponSkillStage == 4)  // スキル段階5
        {
            if (weaponCategory == GearData.GearCategory.WEAPON_START)  // 武器なし
            {
                Play("action_16_se");
            }
            else if (weaponCategory == GearData.GearCategory.BASHING)  // 打
            {
                Play("action_21_se");

            }
            else if (weaponCategory == GearData.GearCategory.STABBING)  // 刺
            {
                Play("action_26_se");
            }
        }
    }

    public void PlayDamageSfx(int damagePercent)
    {
        // The avatar's _08_voice plays first, then one effect chosen by damagePercent: below 5
        // gives action_39_se, 5 to 19 gives action_40_se, and 20 or more gives action_41_se. For
        // example, 12 plays action_40_se.
        Play(UserData.Instance.CurrentAvatar.GetId() + "_08_voice");
        if (damagePercent < 5)
        {
            Play("action_39_se");
        }
        else if (damagePercent < 20)
        {
            Play("action_40_se");
        }
        else
        {
            Play("action_41_se");
        }
    }

    public uint PlayRunSfx()
    {
        // Male avatars use action_28_se and all others use action_27_se. Both start as loops, so
        // the returned id is what StopPlayBack needs to end them.
        if (UserData.Instance.CurrentAvatar.Data.Sex == AvatarData.AvatarSex.MALE)
        {
            return Play("action_28_se", true);
        }
        else
        {
            return Play("action_27_se", true);
        }
    }

    public void PlayMonsterDownSfx(int size)
    {
        // Sizes outside 1 to 3 match no case and play nothing.
        switch (size)
        {
            case (int)MonsterSize.small:
                Play("monster_10_se");
                break;
            case (int)MonsterSize.middle:
                Play("monster_11_se");
                break;
            case (int)MonsterSize.large:
                Play("monster_12_se");
                break;
        }
    }

    public uint PlayMonsterMoveSfx(int size, int type)
    {
        // An unknown size or type gives an empty name, which Play turns away by returning 0.
        return Play(GetMonsterMoveSfx(size, type), true);
    }

    #region 独自

    /// <summary>
    /// Numbered from 1 to match the size values passed in as ints.
    /// </summary>
    enum MonsterSize
    {
        small = 1,
        middle,
        large
    }

    enum MonsterType
    {
        twoLegs = 1, // 二足
        fourLegs,    // 四足
        fly          // 飛行
    }

    string GetMonsterMoveSfx(int size, int type)
    {
        string sfx = string.Empty;
        // Within each size, the sound numbers for two legs, four legs and flying are three apart:
        // small uses monster_01, 04 and 07, middle 02, 05 and 08, large 03, 06 and 09. For
        // example, a middle flyer gives monster_08_se.
        if (size == (int)MonsterSize.small)
        {
            if (type == (int)MonsterType.twoLegs)
            {
                sfx = "monster_01_se";
            }
            else if (type == (int)MonsterType.fourLegs)
            {
                sfx = "monster_04_se";
            }
            else if (type == (int)MonsterType.fly)
            {
                sfx = "monster_07_se";
            }
        }
        else if (size == (int)MonsterSize.middle)
        {
            if (type == (int)MonsterType.twoLegs)
            {
                sfx = "monster_02_se";
            }
            else if (type == (int)MonsterType.fourLegs)
            {
                sfx = "monster_05_se";
            }
            else if (type == (int)MonsterType.fly)
            {
                sfx = "monster_08_se";
            }
        }
        else if (size == (int)MonsterSize.large)
        {
            if (type == (int)MonsterType.twoLegs)
            {
                sfx = "monster_03_se";
            }
            else if (type == (int)MonsterType.fourLegs)
            {
                sfx = "monster_06_se";
            }
            else if (type == (int)MonsterType.fly)
            {
                sfx = "monster_09_se";
            }
        }
        return sfx;
    }


    #endregion
}
