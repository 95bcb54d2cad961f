/*
 * Keeps a list of CRIWARE cue sheets and plays sounds by name. Start loads a small initial list
 * from Resources, and LoadFullCueList later replaces it with the full list from
 * ExtraResourcesLoader. Each list is JSON parsed into CueInfo entries keyed by name, and lookup
 * maps every sound name to its entry name. Play finds the entry, registers its cue sheet with
 * CriAtom through SetCue when needed, and hands the sheet and sound name to the CriAtomManager on
 * the same object. cueSheetStatus records which entry is loaded under each cue sheet name.
 */
using MiniJSON;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Collections;
using System;
using UnityEngine;

/// <summary>
/// One entry of the cue list JSON. name is the key in cueInfos and lookup, cueName is the cue sheet
/// name given to CriAtom, and sounds lists the sound names the entry serves.
/// </summary>
public class CueInfo
{
    public string name;
    public string cueName;
    public CriAtomController.soundType soundType;
    public string acb;
    public string awb;
    public List<string> sounds;
}

public class CriAtomController : MonoBehaviour
{
    public TextAsset cueInfoJson;

    /// <summary>
    /// Maps a registered cue sheet name to the entry name that filled it; SetCue, RemoveCue and
    /// ClearCue keep it in step with CriAtom.
    /// </summary>
    private Dictionary<string, string> cueSheetStatus;
    private Dictionary<string, CueInfo> cueInfos;

    /// <summary>
    /// Set only inside the load callback, so a second LoadFullCueList before the callback runs
    /// starts another load.
    /// </summary>
    public bool isLoadedFull = false;

    public CriAtomManager soundManager { get; private set; }

    public Dictionary<string, string> lookup { get; private set; }

    private void LoadCueList(string json)
    {
        // Every registered sheet is dropped before the list is replaced, so cueSheetStatus never
        // names an entry that is missing from the new cueInfos.
        ClearCue();

        cueInfos = InitCueList(json);

        lookup = new Dictionary<string, string>();
        foreach (var name in cueInfos.Keys)
        {
            foreach (var sound in cueInfos[name].sounds)
            {
                // Add throws on a sound name listed twice, whether within one entry or across
                // entries.
                lookup.Add(sound, cueInfos[name].name);
            }
        }

    }
    public void LoadInitializeCueList()
    {
        var cueInfo = Resources.Load("CriWare/cueInfoInitialize") as TextAsset;
        LoadCueList(cueInfo.text);
    }
    public void LoadFullCueList()
    {
        if (isLoadedFull)
        {
            return;
        }
        ExtraResourcesLoader.Load("CriRes/cueInfo", delegate (UnityEngine.Object obj)
        {
            var cueInfo = obj as TextAsset;
            LoadCueList(cueInfo.text);
            isLoadedFull = true;
        }, false);
    }

    void Start()
    {
        // cueSheetStatus must exist before LoadInitializeCueList, because loading calls ClearCue
        // on it.
        soundManager = GetComponent<CriAtomManager>();

        cueSheetStatus = new Dictionary<string, string>();
        LoadInitializeCueList();
    }

    private void SetCue(string name)
    {
        // This throws if name is not in cueInfos; Play passes only names taken from lookup.
        var cInfo = cueInfos[name];
        if (cueSheetStatus.ContainsKey(cInfo.cueName))
        {
            //同じ名称のBGM、SEは再読み込みしない
            if (cueSheetStatus[cInfo.cueName] == name && cInfo.soundType != soundType.VOICE)
            {
                return;
            }
            // A voice entry, or a different entry under the same sheet name, is removed and then
            // added again.
            RemoveCue(cInfo.cueName);
        }

        CriAtom.AddCueSheet(cInfo.cueName, cInfo.acb, cInfo.awb);

        // Add meets no duplicate here, since any earlier record for this sheet name was either
        // returned on or removed above.
        cueSheetStatus.Add(cInfo.cueName, name);
    }

    private void ClearCue()
    {
        foreach (var sheet in cueSheetStatus.Keys)
        {
            CriAtom.RemoveCueSheet(sheet);
        }
        cueSheetStatus.Clear();
    }


    public void RemoveCue(string cueName)
    {
        if ( !cueSheetStatus.ContainsKey(cueName))
        {
            return;
        }

        // Removing a BGM sheet also stops the manager's bgm source.
        var type = cueInfos[cueSheetStatus[cueName]].soundType;
        if (type == soundType.BGM)
        {
            soundManager.Stop();
        }
        CriAtom.RemoveCueSheet(cueName);
        cueSheetStatus.Remove(cueName);
    }

    public CriAtomExPlayback? Play(string soundName)
    {
        if (!lookup.ContainsKey(soundName))
        {
            Debug.LogError("sound [" + soundName + "] not found!");
            return null;
        }

        string cueName = lookup[soundName];

        this.SetCue(cueName);

        // The manager receives the cue sheet name, not the entry name, and the sound name as the
        // cue name.
        return soundManager.Play(cueInfos[cueName].cueName, soundName);
    }

    private Dictionary<string, CueInfo> InitCueList(string json)
    {
        var results = new Dictionary<string, CueInfo>();
        // The JSON root is an object whose values are entry objects, each with name, cueName, acb,
        // awb and a sounds array.
        var dic = (IDictionary)Json.Deserialize(json);
        foreach (var key in dic.Keys)
        {
            var data = (IDictionary)dic[key];
            var info = new CueInfo();
            info.name = (string)data["name"];
            info.cueName = (string)data["cueName"];
            // Entry name BGM gives soundType BGM, VOICE gives VOICE, and any other name gives SFX.
            if (info.name == "BGM")
            {
                info.soundType = soundType.BGM;
            }
            else if (info.name == "VOICE")
            {
                info.soundType = soundType.VOICE;
            }
            else
            {
                info.soundType = soundType.SFX;
            }
            info.acb = (string)data["acb"];
            // If the file is not under StreamingAssets, its .acb or .awb extension is stripped
            // (sheet.acb becomes sheet) and ExtraResourcesLoader is asked for a direct path; with
            // none, the path is prefixed by ../Resources/.
            if (!ConvertFilePath(info.acb))
            {
                var acbStr = Regex.Replace(info.acb,"[.]a[cw]b$", string.Empty);
                var path = ExtraResourcesLoader.GetResourceDirectPath(acbStr);
                if (path != null)
                {
                    info.acb = path;
                }
                else
                {
                    info.acb = "../Resources/" + info.acb;
                }
            }
            info.awb = (string)data["awb"];

            if ( !ConvertFilePath(info.awb))
            {
                var awbStr = Regex.Replace(info.awb, "[.]a[cw]b$", string.Empty);
                var path = ExtraResourcesLoader.GetResourceDirectPath(awbStr);
                if (path != null)
                {
                    info.awb = string.IsNullOrEmpty(path) ? string.Empty : path;
                }
                else
                {
                    info.awb = "../Resources/" + info.awb;
                }
            }

            info.sounds = new List<string>();
            foreach (var sound in (IList)data["sounds"])
            {
                info.sounds.Add((string)sound);
            }
            // Add throws if two entries share a name.
            results.Add(info.name, info);
        }

        return results;
    }

    /// <summary>
    /// 相対パスが指定したCueファイルが登録されているか
    /// </summary>
    /// <param name="relativePath">登録したいCueファイルの相対パス</param>
    /// <returns>存在の有無</returns>
    public static bool ConvertFilePath(string relativePath)
    {
        // 絶対パスに変換
        string path = Application.streamingAssetsPath + "/" + relativePath;

        if (IsFileExist(path))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 指定したファイルが存在するか
    /// </summary>
    /// <param name="path">存在を確認したいファイルのパス</param>
    /// <returns>存在の有無</returns>
    public static bool IsFileExist(string path)
    {
        //WWWの初期化
        WWW www = new WWW(path);

        // This busy-waits until the request finishes, so each existence check blocks the calling
        // thread.
        while (!www.isDone) { }

        // ロード失敗したならファイル無し
        bool result = string.IsNullOrEmpty(www.error);

        //リソースの破棄
        www.Dispose();
        www = null;

        return result;
    }

    /// <summary>
    /// Set in InitCueList from the entry name.
    /// </summary>
    public enum soundType
    {
        BGM,
        SFX,
        VOICE
    }
}
