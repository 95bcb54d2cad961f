/*
 * Gives C# code access to Android services through a static Java helper class reached with Unity's
 * JNI wrappers, so it works only in the Android player. Every method follows one pattern: it
 * pushes a JNI local frame, opens the helper class and UnityPlayer, and fetches UnityPlayer's
 * currentActivity. It then calls one static helper method by name, with the activity first and any
 * arguments after, and pops the frame. getSystemInfo turns the JSON text the helper returns into
 * an AndroidSystemInfo through JsonFx; the other methods pass strings and booleans straight
 * through. The Java method names and parameter lists are resolved at run time, so they must match
 * these calls exactly.
 */
using System;
using UnityEngine;

namespace Sydaza.Utility
{
    public static class AndroidUtility
    {
        public static AndroidSystemInfo getSystemInfo()
        {
            AndroidSystemInfo info = null;
            // Reserves room for 100 local JNI references. The matching PopLocalFrame with
            // IntPtr.Zero frees every local reference made since then and hands none back. The
            // using blocks dispose both class wrappers before that pop.
            AndroidJNI.PushLocalFrame(100);

            using (AndroidJavaClass jc = new AndroidJavaClass("com.sydaza.utils.Utils"))
            using (AndroidJavaClass jp = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                // The player's current activity is passed as the first argument of every helper
                // call.
                AndroidJavaObject jo = jp.GetStatic<AndroidJavaObject>("currentActivity");
                String jsonResult = jc.CallStatic<String>("getSystemInfo", jo);
                // JsonFx fills the public fields of AndroidSystemInfo and its nested VerionInfo
                // from the JSON text, so those field names decide which values are read.
                info = JsonFx.Json.JsonReader.Deserialize<AndroidSystemInfo>(jsonResult);
            }

            AndroidJNI.PopLocalFrame(IntPtr.Zero);

            return info;
        }

        public static bool IsSMSAvailable()
        {
            bool ret = false;
            AndroidJNI.PushLocalFrame(100);

            using (AndroidJavaClass jc = new AndroidJavaClass("com.sydaza.utils.Utils"))
            using (AndroidJavaClass jp = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject jo = jp.GetStatic<AndroidJavaObject>("currentActivity");
                // The generic argument makes Unity expect a Java boolean return.
                ret = jc.CallStatic<Boolean>("isSMSAvailable", jo);
            }

            AndroidJNI.PopLocalFrame(IntPtr.Zero);

            return ret;
        }

        public static bool IsGPSAvailable()
        {
            bool ret = false;
            AndroidJNI.PushLocalFrame(100);

            using (AndroidJavaClass jc = new AndroidJavaClass("com.sydaza.utils.Utils"))
            using (AndroidJavaClass jp = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject jo = jp.GetStatic<AndroidJavaObject>("currentActivity");
                ret = jc.CallStatic<Boolean>("isGpsAvailable", jo);
            }

            AndroidJNI.PopLocalFrame(IntPtr.Zero);

            return ret;
        }

        public static void ShowSMSComposer(String recipientDataUri, String text)
        {
            AndroidJNI.PushLocalFrame(100);

            // create the AndroidJavaClass object
            using (AndroidJavaClass jc = new AndroidJavaClass("com.sydaza.utils.Utils"))
            using (AndroidJavaClass jp = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject jo = jp.GetStatic<AndroidJavaObject>("currentActivity");
                // now call the method you want
                jc.CallStatic("showSMSComposer", jo, recipientDataUri, text);
            }

            AndroidJNI.PopLocalFrame(IntPtr.Zero);

        }

        /// <summary>
        /// The Java signature of the call is derived from these argument types, so the helper must
        /// take the activity, three strings, a boolean and a string, in this order.
        /// </summary>
        public static void ShowEmailComposer(String toAddress, String subject, String text, bool isHTML = false, String attachmentFilePath = "")
        {
            AndroidJNI.PushLocalFrame(100);

            // create the AndroidJavaClass object
            using (AndroidJavaClass jc = new AndroidJavaClass("com.sydaza.utils.Utils"))
            using (AndroidJavaClass jp = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject jo = jp.GetStatic<AndroidJavaObject>("currentActivity");
                // now call the method you want
                jc.CallStatic("showEmailComposer", jo, toAddress, subject, text, isHTML, attachmentFilePath);
            }

            AndroidJNI.PopLocalFrame(IntPtr.Zero);
        }

        public static void SetClipboardText(String text)
        {
            AndroidJNI.PushLocalFrame(100);

            // create the AndroidJavaClass object
            using (AndroidJavaClass jc = new AndroidJavaClass("com.sydaza.utils.Utils"))
            using (AndroidJavaClass jp = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject jo = jp.GetStatic<AndroidJavaObject>("currentActivity");
                // now call the method you want
                jc.CallStatic("setClipboardText", jo, text);
            }

            AndroidJNI.PopLocalFrame(IntPtr.Zero);
        }

        public static String GetClipboardText()
        {
            AndroidJNI.PushLocalFrame(100);
            // create the AndroidJavaClass object
            String ret;
            using (AndroidJavaClass jc = new AndroidJavaClass("com.sydaza.utils.Utils"))
            using (AndroidJavaClass jp = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject jo = jp.GetStatic<AndroidJavaObject>("currentActivity");
                // now call the method you want
                ret = jc.CallStatic<String>("getClipboardText", jo);
            }

            AndroidJNI.PopLocalFrame(IntPtr.Zero);

            return ret;
        }

        public static String GetEmailAddress()
        {
            AndroidJNI.PushLocalFrame(100);
            // create the AndroidJavaClass object
            String ret;
            using (AndroidJavaClass jc = new AndroidJavaClass("com.sydaza.utils.Utils"))
            using (AndroidJavaClass jp = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject jo = jp.GetStatic<AndroidJavaObject>("currentActivity");
                // now call the method you want
                ret = jc.CallStatic<String>("getEmailAddress", jo);
            }

            AndroidJNI.PopLocalFrame(IntPtr.Zero);


            return ret;
        }
    }

    /// <summary>
    /// Nested under version in AndroidSystemInfo; the deserializer fills it from the matching JSON
    /// object.
    /// </summary>
    public sealed class VerionInfo
    {
        public String code_name;
        public String incremental;
        public int sdk_int;
    }

    /// <summary>
    /// Plain data holder for getSystemInfo with no behaviour; its field names must match the JSON
    /// keys the helper writes.
    /// </summary>
    public sealed class AndroidSystemInfo
    {
        public VerionInfo version;
        public String board;
        public String bootloader;
        public String brand;
        public String cpu_abi;
        public String cpu_abi2;
        public String device;
        public String display;
        public String fingerprint;
        public String hardware;
        public String host;
        public String id;
        public String manufacture;
        public String model;
        public String product;
        public String serial;
        public String tags;
        public String type;
        public String user;
        public bool isSupportSMS;
        public bool isSupportGPS;
    }
}
