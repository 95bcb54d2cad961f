/*
 * Holds one avatar's progress values. They are filled either from a summon result or by copying
 * another model with Pull. LoadMaster has nothing to load and reports success.
 */
using System;
using UnityEngine;

public class AvatarModel : AbstractModel
{
	/// <summary>
	/// プレーヤーの主なアバター
	/// </summary>
	public int AvatarId;
	public int Exp;
	public bool IsMain;
	public Int16 Level = 1;
	public int AvatarPoint;
	public int MaxAvatarPoint;

	public AvatarModel(){}

	/// <summary>
	/// NeedAvatarPoint becomes MaxAvatarPoint here, and IsMain is not set, so it stays false.
	/// </summary>
	public AvatarModel(GearSummonRemote.ResultAvatar resultAvatar)
	{
		this.AvatarId	= resultAvatar.AvatarId;
		this.Exp		= resultAvatar.Exp;
		this.AvatarPoint = resultAvatar.AvatarPoint;
		this.MaxAvatarPoint = resultAvatar.NeedAvatarPoint;
		this.Level      = resultAvatar.Level;
	}
	
	public override bool LoadMaster ()
	{
		return true;
	}
	public void Pull(AvatarModel avatar)
	{
		AvatarId  = avatar.AvatarId;
		Exp 	  = avatar.Exp;
		IsMain    = avatar.IsMain;
		AvatarPoint = avatar.AvatarPoint;
		MaxAvatarPoint = avatar.MaxAvatarPoint;
		Level     = avatar.Level;
	}

}
