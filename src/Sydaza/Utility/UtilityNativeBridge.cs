/*
 * Reads device facts through Unity's JNI wrappers, each call chain going from the current activity
 * or a Java class to an Android service or setting. Every wrapper is made inside a using block, so
 * its Java reference is released on return. CurrentActivity and SystemService hand back fresh
 * references, which the caller then owns and disposes.
 */
using UnityEngine;

namespace Sydaza.Utility
{
    /// <summary>
    /// Asks the Android framework, through the current activity, for the device's ids, locale and apps.
    /// </summary>
    public static class UtilityNativeBridge
    {
        public static string GetAndroidID()
        {
            using (AndroidJavaObject activity = CurrentActivity())
            using (AndroidJavaObject resolver = activity.Call<AndroidJavaObject>("getContentResolver"))
            using (AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure"))
            {
                // The ANDROID_ID static field is read to get the settings key, which is then
                // looked up through the activity's content resolver.
                return secure.CallStatic<string>("getString", resolver, secure.GetStatic<string>("ANDROID_ID"));
            }
        }

        public static string GetIMEI()
        {
            using (AndroidJavaObject telephony = SystemService("TELEPHONY_SERVICE"))
            {
                return telephony.Call<string>("getDeviceId");
            }
        }

        public static string GetMACAddress()
        {
            using (AndroidJavaObject wifi = SystemService("WIFI_SERVICE"))
            using (AndroidJavaObject connection = wifi.Call<AndroidJavaObject>("getConnectionInfo"))
            {
                return connection.Call<string>("getMacAddress");
            }
        }

        public static string GetLocaleLanguage()
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("java.util.Locale"))
            using (AndroidJavaObject locale = jc.CallStatic<AndroidJavaObject>("getDefault"))
            {
                // Gives the default locale's language code, such as "en", not a full form like
                // "en_US".
                return locale.Call<string>("getLanguage");
            }
        }

        public static bool IsAppInstalled(string packageId)
        {
            using (AndroidJavaObject activity = CurrentActivity())
            using (AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager"))
            {
                try
                {
                    // Only whether this call throws matters. A package that isn't installed raises
                    // NameNotFoundException, which reaches C# as AndroidJavaException. A
                    // PackageInfo that is found is released at once, and flags 0 ask for no extra
                    // detail.
                    packageManager.Call<AndroidJavaObject>("getPackageInfo", packageId, 0).Dispose();
                    return true;
                }
                catch (AndroidJavaException)
                {
                    // NameNotFoundException: no such package on the device.
                    return false;
                }
            }
        }

        static AndroidJavaObject CurrentActivity()
        {
            using (AndroidJavaClass jp = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                // Disposing the UnityPlayer class wrapper does not free the returned activity,
                // which is a separate reference.
                return jp.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }

        static AndroidJavaObject SystemService(string contextField)
        {
            using (AndroidJavaObject activity = CurrentActivity())
            using (AndroidJavaClass context = new AndroidJavaClass("android.content.Context"))
            {
                // contextField names a Context constant, e.g. "WIFI_SERVICE"; getSystemService
                // takes that constant's string value.
                return activity.Call<AndroidJavaObject>("getSystemService", context.GetStatic<string>(contextField));
            }
        }
    }
}
