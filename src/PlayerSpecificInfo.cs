using System.Collections.Generic;
using UnityEngine;

public class PlayerSpecificInfo : ScriptableObject {

    //  Animation name of animator controller
    public string animatorName;

    //  Number of pose animations
    //  Use empty animation at pose animation index EMPTY_POSE_ANIMATION
    public int numPoseAnim;

    //  Can overwrite animation A to animation B
    //  If you don't want to use this feature, use empty list.
    public List<SerializablePairStringString> overwriteAnimList;

    /// <summary>
    /// Built lazily by Init from overwriteAnimList; GetAnimationName needs Init called first or
    /// this is null.
    /// </summary>
    private Dictionary<string, string> overwriteAnimMap;

    public void Init()
    {
        // Runs once per asset instance; later calls keep the first map. A duplicate key in the
        // list keeps the last pair's value.
        if(overwriteAnimMap == null)
        {
            overwriteAnimMap = new Dictionary<string, string>();
            int count = overwriteAnimList.Count;
            for(int i=0;i<count;i++)
            {
                SerializablePairStringString pair = overwriteAnimList[i];
                overwriteAnimMap[pair.key] = pair.value;
            }
        }
    }

    /// <summary>
    /// Returns the override for baseName, or baseName itself when no override exists.
    /// </summary>
    public string GetAnimationName(string baseName)
    {
        string overWriteAnimName;
        if (overwriteAnimMap.TryGetValue(baseName, out overWriteAnimName))
        {
            return overWriteAnimName;
        }
        return baseName;
    }
}
