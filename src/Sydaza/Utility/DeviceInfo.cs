/*
 * Static facade over UtilityNativeBridge for device identifiers, locale language and package
 * checks. Each call forwards directly, except AdvertisingID and AdvertisingTrackingEnable, which
 * return fixed values and never reach native code.
 */
using UnityEngine;

namespace Sydaza.Utility
{
    public static class DeviceInfo
    {
        public static string AndroidID()
        {
            return UtilityNativeBridge.GetAndroidID();
        }

        public static string IMEI()
        {
            return UtilityNativeBridge.GetIMEI();
        }

        public static string AndroidMACAddress()
        {
            return UtilityNativeBridge.GetMACAddress();
        }

        public static string AndroidLocaleLanguage()
        {
            return UtilityNativeBridge.GetLocaleLanguage();
        }

        public static string AdvertisingID()
        {
            return string.Empty;
        }

        public static bool AdvertisingTrackingEnable()
        {
            return false;
        }

        public static bool IsAppInstalled(string packageId)
        {
            return UtilityNativeBridge.IsAppInstalled(packageId);
        }
    }
}
