/*
 * Holds the filter and sort state shared by gear-changing panels, along with the logic that
 * applies it. Subclasses build their candidate list in generateGearList; the shown subclass runs
 * sortGearList and then filterGearList there. Subclasses also supply the show and hide animations
 * that onSave and onCancel trigger. showSortPanel passes the current flags to a popup, whose
 * confirmation returns through onSortConfirm, which stores the new flags and then goes through the
 * overridable SetSortType.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class ChangeGearController : MonoBehaviour {
    /// <summary>
    /// Every filter starts enabled, so a fresh controller lets all gear through until the sort
    /// popup changes a flag.
    /// </summary>
    protected SortGearType m_sortType = SortGearType.SORT_RARITY;
    protected bool m_filterElementFire = true;
    protected bool m_filterElementWater = true;
    protected bool m_filterElementTree = true;
    protected bool m_filterElementDark = true;
    protected bool m_filterElementLight = true;
    protected bool m_filterTypeSlash = true;
    protected bool m_filterTypeBash = true;
    protected bool m_filterTypeStab = true;
    protected bool m_filterTypeShield = true;
    protected bool m_filterTypeAccessory = true;
    protected BackpackItem.EquipSlotType m_selectedDeckType;
    protected BackpackItem.EquipSlotType m_defaultDeckType = BackpackItem.EquipSlotType.NONE;

    protected UserDeck m_selectedDeck;
    protected UserDeck m_alternateDeck;

    protected bool m_isChanged = false;

    protected List<UserGear> m_neededEquipList = new List<UserGear>();

    public UserGearDeckUI UserGearDeck;
    public Dictionary<int, UnityEngine.Texture> DictGearPool;

    protected abstract void animationOnShow();
    protected abstract void animationOnHide();
    protected abstract List<UserGear> generateGearList();

    /// <summary>
    /// Default tie-break order, filled lazily by cloneSortSequence and never reordered, because
    /// only the clone is moved.
    /// </summary>
    private List<SortGearType> listSortSequence = new List<SortGearType>();
    private List<SortGearType> listSortSequenceClone;

    protected virtual void onSave() {
        animationOnHide();
    }

    protected virtual void onCancel() {
        // Cleared before hiding so hide handlers that read m_isChanged see no change after a
        // cancel.
        m_isChanged = false;
        animationOnHide();
    }

    // Use this for initialization
    protected virtual void Start() {
        SetSortType(SortGearType.SORT_RARITY);
    }

    /// <summary>
    /// Builds the default order on the first call, then copies it each time, so moveSortSequence
    /// reorders a fresh list and the previous primary key does not carry over.
    /// </summary>
    private void cloneSortSequence() {
        if (listSortSequence.Count == 0) {
            listSortSequence.Add(SortGearType.SORT_RARITY);
            listSortSequence.Add(SortGearType.SORT_GEAR_ID);
            listSortSequence.Add(SortGearType.SORT_COST);
            listSortSequence.Add(SortGearType.SORT_ATTACK);
            listSortSequence.Add(SortGearType.SORT_DEFENSE);
            listSortSequence.Add(SortGearType.SORT_SCORE);
            listSortSequence.Add(SortGearType.SORT_NEWEST);
			listSortSequence.Add(SortGearType.SORT_USER_GEAR_ID);
        }
        listSortSequenceClone = new List<SortGearType>(listSortSequence);
    }

    /// <summary>
    /// Promotes the chosen key to the front and keeps the rest in default order; e.g. SORT_COST
    /// gives COST, RARITY, GEAR_ID, ATTACK, DEFENSE, SCORE, NEWEST, USER_GEAR_ID.
    /// </summary>
    private void moveSortSequence(SortGearType sortType) {
        listSortSequenceClone.Remove(sortType);
        listSortSequenceClone.Insert(0, sortType);
    }

    protected virtual List<UserGear> filterGearList(List<UserGear> neededFilterList) {
        return neededFilterList.FindAll(
            gear => {

                // Null entries, such as a placeholder cell, always pass the filter.
                if (gear == null)
                    return true;

                // When every element flag is on, and for weapon slots every weapon-type flag too,
                // result is true and the per-gear checks below are skipped.
                bool result = m_filterElementFire & m_filterElementWater & m_filterElementTree
                                & m_filterElementDark & m_filterElementLight;

                bool bIsWeaponSlot = (m_selectedDeckType >= BackpackItem.EquipSlotType.MAINSLOT
                                        && m_selectedDeckType < BackpackItem.EquipSlotType.SUBSLOT1);

                if (bIsWeaponSlot) {
                    result &= m_filterTypeSlash & m_filterTypeBash & m_filterTypeStab;
                }

                if (result == false) {
                    bool elementResult = true;
                    bool typeResult = true;

                    // An attribute not listed keeps elementResult true. Example: with fire off, a
                    // water gear passes on the water flag while a fire gear fails.
                    switch (gear.Data.Attribute) {
                        case UserData.ElementalAttribute.FIRE:
                            elementResult = m_filterElementFire;
                            break;
                        case UserData.ElementalAttribute.WATER:
                            elementResult = m_filterElementWater;
                            break;
                        case UserData.ElementalAttribute.WOOD:
                            elementResult = m_filterElementTree;
                            break;
                        case UserData.ElementalAttribute.DARK:
                            elementResult = m_filterElementDark;
                            break;
                        case UserData.ElementalAttribute.LIGHT:
                            elementResult = m_filterElementLight;
                            break;
                        default:
                            break;
                    }

                    // Weapon-type flags apply only in weapon slots, and only once the element
                    // check passes; categories not listed keep typeResult true.
                    if (elementResult && bIsWeaponSlot) {
                        switch (gear.Data.Category) {
                            case GearData.GearCategory.WEAPON_START:
                                typeResult = m_filterTypeSlash;
                                break;
                            case GearData.GearCategory.BASHING:
                                typeResult = m_filterTypeBash;
                                break;
                            case GearData.GearCategory.STABBING:
                                typeResult = m_filterTypeStab;
                                break;
						default:
							break;
                        }
                    }
                    result = elementResult && typeResult;
                }
                return result;
            }
        );
    }

    protected virtual List<UserGear> sortGearList(List<UserGear> neededSortList, SortGearType sortType) {
        cloneSortSequence();
        moveSortSequence(sortType);
        // Each key compares g2 to g1, so the list ends up in descending order of that key; nulls
        // sort before all gear.
        neededSortList.Sort((g1, g2) => {
            int count = 0;
            int compareValue;
            // Walks the keys in the reordered sequence until one separates the two gears; a tie on
            // SORT_USER_GEAR_ID ends the loop with 0.
            do {
                if (g1 == null) {
                    return g2 == null ? 0 : -1;
                }
                if (g2 == null) {
                    return 1;
                }

                SortGearType currentSortType = listSortSequenceClone[count];

                if (currentSortType == SortGearType.SORT_SCORE) {
                    float scoreg1 = g1.GetScoreAddRate();
                    float scoreg2 = g2.GetScoreAddRate();
                    compareValue = scoreg2.CompareTo(scoreg1);
                } else if (currentSortType == SortGearType.SORT_GEAR_ID) {
                    compareValue = g2.GetId().CompareTo(g1.GetId());
                } else if (currentSortType == SortGearType.SORT_USER_GEAR_ID) {
                    compareValue = g2.UserGearId.CompareTo(g1.UserGearId);
                    if (compareValue == 0) {
                        return 0;
                    }
                } else {
                    int property1 = g1.GetGearProperty(currentSortType);
                    int property2 = g2.GetGearProperty(currentSortType);
                    compareValue = property2.CompareTo(property1);
                }
                count++;
            } while (compareValue == 0);
            return compareValue;
        });
        return neededSortList;
    }

    /// <summary>
    /// The popup receives the slot type alongside the flags, and its confirmation calls
    /// onSortConfirm.
    /// </summary>
    protected virtual void showSortPanel() {
        EquipmentSortGearPopup newPopup = Sydaza.GUIManager.Instance.LoadPopup<EquipmentSortGearPopup, EquipmentSortGearPopupLoader>("EquipmentSortGearPopup");
        newPopup.onSortConfirm = onSortConfirm;
        newPopup.ReloadData(m_filterElementFire, m_filterElementWater, m_filterElementTree, m_filterElementDark, m_filterElementLight,
            m_filterTypeSlash, m_filterTypeBash, m_filterTypeStab, m_filterTypeShield, m_filterTypeAccessory,
            m_sortType, m_selectedDeckType);
    }

    protected virtual void onSortConfirm(bool fire, bool water, bool tree, bool dark, bool light,
                            bool slash, bool bash, bool stab, bool shield, bool accessory,
                            SortGearType sortType) {
        m_filterElementFire = fire;
        m_filterElementWater = water;
        m_filterElementTree = tree;
        m_filterElementDark = dark;
        m_filterElementLight = light;
        // When the slot is WEAPON_END or ACCESSORY, only the shield and accessory flags are taken
        // from the popup; for any other slot only slash, bash and stab are, and the rest keep
        // their earlier values.
        if (m_selectedDeckType == BackpackItem.EquipSlotType.WEAPON_END || m_selectedDeckType == BackpackItem.EquipSlotType.ACCESSORY) {
            m_filterTypeShield = shield;
            m_filterTypeAccessory = accessory;
        } else {
            m_filterTypeSlash = slash;
            m_filterTypeBash = bash;
            m_filterTypeStab = stab;
        }
        // Goes through the virtual setter so subclasses can refresh their sort label.
        SetSortType(sortType);
    }

    protected virtual void SetSortType(SortGearType sortType) {
        m_sortType = sortType;
    }
}
