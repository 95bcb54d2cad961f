/*
 * Draws one gear icon in the gear list. Setup stores the gear and switches between a remove look
 * and a normal look with level text and a main or sub badge; GearData hands the stored gear back
 * to click handlers, where null means the remove cell.
 */
using UnityEngine;
using System;

public class EquipmentIconGearCell : MonoBehaviour 
{
    public GameObject GOMainGear;
    public GameObject GOSubGear;
    public GameObject GOUnavalable;
	public UILabel UILabelGearLabel;
	public UILabel UILabelSubGearLabel;
	public UILabel UILabelMainGearLabel;
    public GameObject GOGearLevel;
    public GearCard GearCardInfo;
	public UITexture GearTexture;

	private UserGear m_gearData;
	private BoxCollider m_collider;
	
	private void Awake()
    {
		m_collider = gameObject.GetComponent<BoxCollider> ();
    }

	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
    }

	/// <summary>
	/// isRemove wins over everything and shows only the unavailable overlay, though the gear is
	/// still stored. isMain is checked before isSub, so a gear flagged as both shows the main
	/// badge.
	/// </summary>
	public void Setup (UserGear gearData, BackpackItem.EquipSlotType slotType, Texture gearTexture, bool isMain, bool isSub, int subOrder = -1, int deckOrder = -1, bool isRemove = false)
	{
		m_gearData = gearData;
        if (isRemove)
        {
                
           // @按下移除鈕時，所要顯示的圖片
            GOUnavalable.SetActive (true);
            GOGearLevel.SetActive(false);
            GearCardInfo.gameObject.SetActive(false);
            GOMainGear.SetActive(false);
            GOSubGear.SetActive(false);
        }
        else
        {
            GOUnavalable.SetActive (false);
            GOGearLevel.SetActive(true);
            GearCardInfo.gameObject.SetActive(true);
            if (m_gearData != null)
            {
                GearTexture.mainTexture = gearTexture;
    			GearCardInfo.SetUserGear (m_gearData, false);
                GOGearLevel.SetActive(true);
                 // Current level over maximum, e.g. 7/20.
                 UILabelGearLabel.text = gearData.Level + "/" + gearData.GetMaxLevel();
    			if (isMain)
    			{
    				GOMainGear.SetActive(true);
    				GOSubGear.SetActive(false);
                    // Main text is set only with a deck order: the WEAPON_END slot type gets the
                    // shield text, the two weapon slot types get the set text with deckOrder.
                    if (deckOrder != -1)
                    {
                        if (slotType == BackpackItem.EquipSlotType.WEAPON_END)
                        {
                            UILabelMainGearLabel.text = String.Format( Localization.instance.Get("GEAR_SHIELD_MAIN_TXT"));
                        }
                        if (slotType == BackpackItem.EquipSlotType.MAINSLOT || slotType == BackpackItem.EquipSlotType.SECONDARY_WEAPON)
                        {
                            UILabelMainGearLabel.text = String.Format( Localization.instance.Get("GEAR_MAIN_SET_TXT"), deckOrder);
                        }
                    }
    			}else if (isSub)
    			{
    				GOSubGear.SetActive(true);
    				GOMainGear.SetActive(false);
    				// With a sub order the text is formatted with it, plus deckOrder for
    				// non-shield types, e.g. deck 2, sub 3; without one the localized text is used
    				// unformatted.
    				if (subOrder != -1)
    				{
                        if (slotType == BackpackItem.EquipSlotType.WEAPON_END)
                        {
                            UILabelSubGearLabel.text = String.Format( Localization.instance.Get("GEAR_SHIELD_SUB_TXT"), subOrder);
                        }
                        else
                        {
                            UILabelSubGearLabel.text = String.Format( Localization.instance.Get("GEAR_SUB_SET_TXT"), deckOrder, subOrder);
                        }
    				}else{
    					UILabelSubGearLabel.text = Localization.instance.Get("GEAR_SUB_SET_TXT");
    				}
    			}else{
    				GOMainGear.SetActive(false);
    				GOSubGear.SetActive(false);
    			}
            }
        }
	}

	/// <summary>
	/// Hides only the sub badge; the main badge and the stored gear stay as they are.
	/// </summary>
	public void UnEquip()
	{
		if(GOSubGear.activeSelf)
			GOSubGear.SetActive (false);
	}


	/// <summary>
	/// Last gear passed to Setup; null for the remove cell.
	/// </summary>
	public UserGear GearData
	{
		get{return m_gearData;
		}
	}

}
