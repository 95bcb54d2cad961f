// Stand-in for the Google Play Games plug-in's utilities.
using System;

namespace GooglePlayGames.OurUtils
{
	public static class Misc
	{
		public static T CheckNotNull<T>(T value)
		{
			if (value == null) throw new ArgumentNullException();
			return value;
		}
	}
}
