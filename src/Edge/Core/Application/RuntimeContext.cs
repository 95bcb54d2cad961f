using UnityEngine;

namespace Edge.Core.Application {
	/// <summary>
	/// What the game runs on; the device type is sent to the servers as a number.
	/// </summary>
	public static class RuntimeContext {
		public enum DeviceType {
			Unknown = 0,
			IOS = 1,
			Android = 2,
		}

		public static DeviceType GameDeviceType {
			get {
				switch (UnityEngine.Application.platform) {
					case RuntimePlatform.IPhonePlayer: return DeviceType.IOS;
					case RuntimePlatform.Android: return DeviceType.Android;
					default: return DeviceType.Unknown;
				}
			}
		}
	}
}
