/*
 * Builds an avatar's data from one DataEntry row. While the constructor runs, it resolves the
 * group, the slash, stab and bash active skills and the passive skills through Database.Instance,
 * so those lookups must already answer. Affinity grades index the shared static AffinityTable,
 * which has to be filled before GetAffinityValue is called. The portrait and icon getters build an
 * asset path from AvatarId and pass the loaded asset to a callback through ExtraResourcesLoader.
 */
using UnityEngine;
using System;

public class AvatarData
{
    /// <summary>
    /// Grades start at 1 for E, so a grade minus one gives its row in AffinityTable.
    /// </summary>
    public enum Affinity : int
    {
        E = 1,
        D,
        C,
        B,
        A,
        S
    }

    public enum AvatarSex : int
    {
        MALE = 0,
        FEMALE,
    }

    public enum AvatarType : int
    {
        SLASH = 1,
        BASH,
        STAB,
    }

    public enum AvatarRank : int
    {
        N = 1,
        R,
        SR,
        SSR,
        UR,
        LR
    }

    public enum AffinityType : int
    {
        ATTACK_MULTIPLIER = 0,
        DEFENSE_MULTIPILER,
        /// <summary>
        /// COUNT follows the two multiplier kinds and so equals 2.
        /// </summary>
        COUNT,
    }

    /// <summary>
    /// 武器属性に対する相性テーブル
    /// </summary>
    public static int[,] AffinityTable = null;

    public readonly int AvatarId;
    public readonly string Name;
    public readonly string Description;
    public readonly AvatarGroupData GroupData;
    public readonly int GrowthCategoryId;
    public readonly AvatarSex Sex;
    public readonly Affinity SlashAffinity;
    public readonly Affinity BashAffinity;
    public readonly Affinity StabAffinity;
    public readonly Affinity ShieldAffinity;
    public readonly ActiveSkillData[] SlashSkills;
    public readonly ActiveSkillData[] StabSkills;
    public readonly ActiveSkillData[] BashSkills;
    public readonly PassiveSkillData[] PassiveSkills;

    public AvatarData(DataEntry e)
    {
        AvatarId = e.getNumber("AvatarId");
        var groupId = e.getNumber("AvatarGroupId");
        GroupData = Database.Instance.getAvatarGroupData(groupId);
        Name = e.getLocalizedText("AvatarName");
        Description = e.getLocalizedText("Description");
        Sex = (AvatarSex)e.getNumber("Sex");
        SlashAffinity = (Affinity)e.getNumber("SlashAffinity");
        BashAffinity = (Affinity)e.getNumber("BashAffinity");
        StabAffinity = (Affinity)e.getNumber("StabAffinity");
        ShieldAffinity = (Affinity)e.getNumber("ShieldAffinity");

        // Each skill array keeps the order and length of its id list; an empty id list gives an
        // empty array.
        var activeSkillIds = e.getNumbers("SlashSkills");
        SlashSkills = new ActiveSkillData[activeSkillIds.Length];
        for (int i = 0; i < activeSkillIds.Length; i++)
        {
            SlashSkills[i] = Database.Instance.getActiveSkillData(activeSkillIds[i]);
        }

        activeSkillIds = e.getNumbers("StabSkills");
        StabSkills = new ActiveSkillData[activeSkillIds.Length];
        for (int i = 0; i < activeSkillIds.Length; i++)
        {
            StabSkills[i] = Database.Instance.getActiveSkillData(activeSkillIds[i]);
        }

        activeSkillIds = e.getNumbers("BashSkills");
        BashSkills = new ActiveSkillData[activeSkillIds.Length];
        for (int i = 0; i < activeSkillIds.Length; i++)
        {
            BashSkills[i] = Database.Instance.getActiveSkillData(activeSkillIds[i]);
        }

        // The PassiveSkills text is parsed into key/value pairs, and each pair's key and value are
        // passed together to getPassiveSkillData.
        var passiveSkillIds = Database.ParsePairNumberList(e.getText("PassiveSkills"));
        PassiveSkills = new PassiveSkillData[passiveSkillIds.Length];
        for (int i = 0; i < passiveSkillIds.Length; i++)
        {
            PassiveSkills[i] = Database.Instance.getPassiveSkillData(passiveSkillIds[i].Key, passiveSkillIds[i].Value);
        }

        GrowthCategoryId = e.getNumber("GrowthCategoryId");
    }

    /// <summary>
    /// The row is the grade minus one and the column is the type. For example, grade C (3) with
    /// DEFENSE_MULTIPILER (1) reads AffinityTable[2, 1]. A grade of 0 or an unset table throws.
    /// </summary>
    public int GetAffinityValue(AffinityType type, Affinity affinity)
    {
        return AvatarData.AffinityTable[(int)affinity - 1, (int)type];
    }

    /// <summary>
    /// This loads with a Sprite type argument and casts with as, so cb receives null when the asset
    /// is not a Sprite.
    /// </summary>
    public void GetImage(Action<Sprite> cb)
    {
        ExtraResourcesLoader.Load("Textures/AvatarPortraits/" + AvatarId, (asset) =>
        {
            cb(asset as Sprite);
        }, typeof(Sprite), false);
    }

    public void GetIcon(Action<Texture> cb)
    {
        GetResource("Textures/Avatars/" + AvatarId, cb);
    }

    public void GetIconMenuTop(Action<Texture> cb)
    {
        GetResource("Textures/AvatarMenuTopIcons/" + AvatarId, cb);
    }

    public void GetIconGameTop(Action<Texture> cb)
    {
        GetResource("Textures/AvatarGameTopIcons/" + AvatarId, cb);
    }

    /// <summary>
    /// Shared by the three icon getters; the asset is cast with as, so cb receives null when it is
    /// not a Texture.
    /// </summary>
    private void GetResource(string path, Action<Texture> cb)
    {
        ExtraResourcesLoader.Load(path, (asset) =>
        {
            cb(asset as Texture);
        }, false);
    }
}
