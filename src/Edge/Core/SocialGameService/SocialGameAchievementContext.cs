using System;
using GooglePlayGames;

namespace Edge.Core.SocialGameService {
	/// <summary>
	/// Sign-in to the platform's game service (Google Play Games), through its plug-in.
	/// </summary>
	public static class SocialGameAchievementContext {
		public static bool IsEnabled {
			get { return PlayGamesPlatform.Instance.IsAuthenticated(); }
		}

		/// <summary>Activates the plug-in and tries a silent sign-in; answers whether it is signed in.</summary>
		public static void Init(Action<bool> callback) {
			PlayGamesPlatform.Activate();
			PlayGamesPlatform.Instance.Authenticate(callback, true);
		}

		public static void SignIn(Action<bool> callback) {
			PlayGamesPlatform.Instance.Authenticate(callback, false);
		}

		public static void SignOut() {
			PlayGamesPlatform.Instance.SignOut();
		}
	}
}
