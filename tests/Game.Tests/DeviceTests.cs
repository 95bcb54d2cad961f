/*
 * Compares the device calls with DeviceSettings.json under the resources root. It checks build and
 * version fields, account, IMEI, MAC address, locale language and an installed package, plus a
 * clipboard round trip.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Sydaza.Utility;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class DeviceTests
	{
		static JObject ShippedSettings()
		{
			return JObject.Parse(File.ReadAllText(Path.Combine(Resources.Root, "DeviceSettings.json")));
		}

		[Fact]
		public void DeviceCallsAnswerFromTheDeviceSettings()
		{
			JObject device = ShippedSettings();
			AndroidSystemInfo info = AndroidUtility.getSystemInfo();
			Assert.Equal((string)device["build"]["MODEL"], info.model);
			Assert.Equal((string)device["build"]["MANUFACTURER"], info.manufacture);
			Assert.Equal((string)device["build"]["CPU_ABI2"], info.cpu_abi2);
			Assert.Equal((string)device["version"]["CODENAME"], info.version.code_name);
			Assert.Equal((int)device["version"]["SDK_INT"], info.version.sdk_int);
			Assert.True(info.isSupportSMS && info.isSupportGPS && AndroidUtility.IsSMSAvailable() && AndroidUtility.IsGPSAvailable());
			Assert.Equal((string)device["accounts"][0]["name"], AndroidUtility.GetEmailAddress());
			AndroidUtility.SetClipboardText("招待コード 42");
			Assert.Equal("招待コード 42", AndroidUtility.GetClipboardText());

			// The Android ID comes from SystemInfo.deviceUniqueIdentifier, not from the settings
			// file.
			Assert.Equal(SystemInfo.deviceUniqueIdentifier, DeviceInfo.AndroidID());
			Assert.Equal((string)device["imei"], DeviceInfo.IMEI());
			Assert.Equal((string)device["macAddress"], DeviceInfo.AndroidMACAddress());
			// Only the part before the underscore is returned, so a locale of "ja_JP" gives "ja".
			Assert.Equal(((string)device["locale"]).Split('_')[0], DeviceInfo.AndroidLocaleLanguage());
			Assert.True(DeviceInfo.IsAppInstalled((string)device["packages"][0]));
		}
	}
}
