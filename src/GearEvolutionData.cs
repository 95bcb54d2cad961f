/*
 * Links a base gear to the gear it evolves into, resolving both ids through the database, and
 * keeps the material pairs parsed from the row in order.
 */
using System.Collections.Generic;
using UnityEngine;

public class GearEvolutionData
{
	private GearData baseGear;
	private GearData evolvedGear;
	private List<KeyValuePair<int, int>> materialList = new List<KeyValuePair<int, int>>();
	
	public GearEvolutionData( DataEntry entry )
	{
		int id = entry.getNumber("baseGearId");
		this.baseGear = Database.Instance.getGearData(id);
		id = entry.getNumber("evolvedGearId");
		this.evolvedGear = Database.Instance.getGearData(id);
		
		KeyValuePair<int, int>[] materials = Database.ParsePairNumberList(entry.getText("materialEvolutionItems"));
		for (int i = 0; i < materials.Length; i++ ) {
			materialList.Add( new KeyValuePair<int, int>(materials[i].Key, materials[i].Value) );
		}
	}
	
	public GearData BaseGear
	{
		get
		{
			return this.baseGear;
		}
	}
	
	public GearData EvolvedGear
	{
		get
		{
			return this.evolvedGear;
		}
	}
	
	/// <summary>
	/// Returns the stored list itself, so any change a caller makes to it also changes this
	/// object's materials.
	/// </summary>
	public List<KeyValuePair<int, int>> MaterialList
	{
		get
		{
			return this.materialList;
		}
	}
	
	

}
