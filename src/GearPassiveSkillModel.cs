/*
 * Pairs a passive id with a level and looks up the master data on every Data read.
 */
using UnityEngine;

public class GearPassiveSkillModel {
	public int PassiveId;
	public int PassiveSkillLevel;

	public PassiveSkillData Data { get { return Database.Instance.getPassiveSkillData(PassiveId, PassiveSkillLevel); } }
}
