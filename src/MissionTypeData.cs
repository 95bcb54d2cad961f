/*
 * Reads a mission type's numeric id and its localized category and counter-format texts from one
 * data entry at construction.
 */
using UnityEngine;

public class MissionTypeData {
    public int MissionTypeId;
    public string MissionCategoryText;
    public string DisplayCounterFormat;

    public MissionTypeData(DataEntry entry) {
        MissionTypeId = entry.getNumber("MissionType");
        MissionCategoryText = entry.getLocalizedText("MissionCategoryText");
        DisplayCounterFormat = entry.getLocalizedText("DisplayCounter");
    }
}
