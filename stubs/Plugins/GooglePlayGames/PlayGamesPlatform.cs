// Stand-in for the Google Play Games plug-in's platform. The sign-in service is not rebuilt: an interactive
// sign-in succeeds when the device settings (STUB_DEVICE_SETTINGS) hold a Google account, a silent one only
// after an interactive one in this run with no sign-out since. Callbacks are answered at once.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.Host;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform sInstance;
		bool mAuthenticated;

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (sInstance == null) sInstance = new PlayGamesPlatform();
				return sInstance;
			}
		}

		public static PlayGamesPlatform Activate()
		{
			return Instance;
		}

		public void Authenticate(Action<bool> callback, bool silent)
		{
			if (!silent)
			{
				JToken accounts = Device.Settings["accounts"];
				mAuthenticated = accounts != null && accounts.Any(a => (string)a["type"] == "com.google");
			}
			if (callback != null) callback(mAuthenticated);
		}

		public bool IsAuthenticated()
		{
			return mAuthenticated;
		}

		public void SignOut()
		{
			mAuthenticated = false;
		}
	}
}
