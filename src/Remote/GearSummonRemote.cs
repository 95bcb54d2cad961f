using System;

namespace GearSummonRemote
{
	/// <summary>
	/// An avatar as a summon result gives it: its level, experience and avatar points.
	/// </summary>
	public class ResultAvatar
	{
		public int AvatarId;
		public int Exp;
		public Int16 Level;
		public int AvatarPoint;
		public int NeedAvatarPoint;
	}
}
