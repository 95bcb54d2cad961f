// Stand-in for the game engine's Android bridge: AndroidJavaObject, AndroidJavaClass, AndroidJNI and
// AndroidJavaException. The device's Java side is a small registry of Java classes whose fields and methods
// answer from the device settings file (Assets/Resources/DeviceSettings.json, or the file that
// STUB_DEVICE_SETTINGS names). Off Android (STUB_PLATFORM) there is no Java side, as in the editor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
	/// <summary>A Java exception or linkage error, its message the Java one.</summary>
	public sealed class AndroidJavaException : Exception
	{
		internal AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		internal JavaClass m_Class;
		internal JavaObject m_Object;

		internal AndroidJavaObject() { }
		internal AndroidJavaObject(JavaObject obj) { m_Class = obj.Class; m_Object = obj; }

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return (ReturnType)Java.ToManaged(Live().Invoke(m_Object, false, methodName, Java.Descriptor(typeof(ReturnType)), args));
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Live().Invoke(null, true, methodName, "V", args);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return (ReturnType)Java.ToManaged(Live().Invoke(null, true, methodName, Java.Descriptor(typeof(ReturnType)), args));
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return (FieldType)Java.ToManaged(Live().GetStatic(fieldName, Java.Descriptor(typeof(FieldType))));
		}

		/// <summary>Releases this handle; the Java object lives on.</summary>
		public void Dispose() { m_Class = null; m_Object = null; }

		JavaClass Live()
		{
			if (m_Class == null) throw new ObjectDisposedException(GetType().Name);
			return m_Class;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
			if (Application.platform != RuntimePlatform.Android) throw new Exception("JNI: Init'd AndroidJavaClass with null ptr!");
			m_Class = Java.Find(className.Replace('/', '.'));
		}
	}

	public static class AndroidJNI
	{
		[ThreadStatic] static int s_Frames;

		/// <summary>0 (JNI_OK), or a negative error for a negative capacity.</summary>
		public static int PushLocalFrame(int capacity)
		{
			// This stub only keeps a per-thread count of frames, which PopLocalFrame checks
			// against; no frame of references is set up as JNI does.
			if (capacity < 0) return -1;
			s_Frames++;
			return 0;
		}

		/// <summary>Frees the current frame's local references; gives back the one passed (none for IntPtr.Zero).</summary>
		public static IntPtr PopLocalFrame(IntPtr result)
		{
			if (s_Frames == 0) throw new InvalidOperationException("JNI: PopLocalFrame with no local frame pushed");
			// No local references are freed here, and the pointer passed in comes back unchanged.
			// JNI instead frees the frame's references and returns a new local reference to the
			// result in the previous frame.
			s_Frames--;
			return result;
		}
	}
}

namespace UnityEngine.Host
{
	/// <summary>An object on the Java side: its class and the state it holds.</summary>
	internal sealed class JavaObject
	{
		public readonly JavaClass Class;
		public readonly object State;
		public JavaObject(JavaClass cls, object state) { Class = cls; State = state; }
	}

	internal sealed class JavaClass
	{
		sealed class Method
		{
			public string Name, Returns;
			public string[] Parameters;
			public bool Static;
			public Func<JavaObject, object[], object> Body;
		}

		public readonly string Name, Super;
		readonly List<Method> m_Methods = new List<Method>();
		readonly Dictionary<string, Func<object>> m_Fields = new Dictionary<string, Func<object>>();
		readonly string m_SettingsFields;

		/// <summary>settingsFields: the settings object whose keys and values are this class's static fields.</summary>
		public JavaClass(string name, string super, string settingsFields)
		{
			Name = name;
			Super = super;
			m_SettingsFields = settingsFields;
		}

		public string Descriptor { get { return "L" + Name.Replace('.', '/') + ";"; } }

		public JavaClass Field(string name, Func<object> value) { m_Fields[name] = value; return this; }

		public JavaClass Static(string name, string signature, Func<object[], object> body)
		{
			return Define(name, signature, true, (self, args) => body(args));
		}

		public JavaClass Instance(string name, string signature, Func<JavaObject, object[], object> body)
		{
			return Define(name, signature, false, body);
		}

		JavaClass Define(string name, string signature, bool isStatic, Func<JavaObject, object[], object> body)
		{
			var parameters = new List<string>();
			int i = 1;
			while (signature[i] != ')')
			{
				int start = i;
				while (signature[i] == '[') i++;
				i = signature[i] == 'L' ? signature.IndexOf(';', i) + 1 : i + 1;
				parameters.Add(signature.Substring(start, i - start));
			}
			m_Methods.Add(new Method { Name = name, Returns = signature.Substring(i + 1), Parameters = parameters.ToArray(), Static = isStatic, Body = body });
			return this;
		}

		public bool IsA(string descriptor)
		{
			for (JavaClass c = this; c != null; c = c.Super == null ? null : Java.Find(c.Super))
				if (c.Descriptor == descriptor) return true;
			return descriptor == "Ljava/lang/Object;";
		}

		/// <summary>Calls the method that takes these arguments and returns the given type (JNI descriptor).
		/// As in JNI, no such method is a NoSuchMethodError.</summary>
		public object Invoke(JavaObject self, bool isStatic, string name, string returns, object[] args)
		{
			object[] values = (args ?? new object[0]).Select(Java.ToJava).ToArray();
			string[] given = values.Select(Java.ValueDescriptor).ToArray();
			for (JavaClass c = this; c != null; c = c.Super == null ? null : Java.Find(c.Super))
				foreach (Method m in c.m_Methods)
					if (m.Name == name && m.Static == isStatic && (isStatic || self != null) && Java.Returns(returns, m.Returns)
						&& m.Parameters.Length == given.Length && m.Parameters.Select((p, k) => Java.Accepts(p, given[k])).All(ok => ok))
						return m.Body(self, values);
			throw new AndroidJavaException("java.lang.NoSuchMethodError: no " + (isStatic ? "static " : "") + "method with name='" + name
				+ "' signature='(" + string.Concat(given.Select(g => g ?? "Ljava/lang/Object;")) + ")" + returns + "' in class " + Descriptor);
		}

		public object GetStatic(string name, string type)
		{
			Func<object> field;
			object value = m_Fields.TryGetValue(name, out field) ? field() : null;
			if (m_SettingsFields != null)
			{
				JToken setting = (Java.Settings[m_SettingsFields] as JObject)?[name];
				value = setting == null ? null : setting.Type == JTokenType.String ? (string)setting
					: setting.Type == JTokenType.Integer ? (int)setting : setting.Type == JTokenType.Boolean ? (object)(bool)setting : null;
			}
			if (value == null || !Java.Returns(type, Java.ValueDescriptor(value)))
				throw new AndroidJavaException("java.lang.NoSuchFieldError: no static field with name='" + name + "' signature='" + type + "' in class " + Descriptor);
			return value;
		}
	}

	/// <summary>The device's Java side: the classes the game names, answering from the device settings.</summary>
	internal static class Java
	{
		const string ContextType = "Landroid/content/Context;";
		const string StringType = "Ljava/lang/String;";
		const string TelephonyService = "phone";
		const string WifiService = "wifi";
		const string AndroidId = "android_id";
		const string FeatureTelephony = "android.hardware.telephony";
		const string FeatureGps = "android.hardware.location.gps";
		const string GoogleAccount = "com.google";
		static readonly string[] s_InfoBuildFields = { "BOARD", "BOOTLOADER", "BRAND", "CPU_ABI", "CPU_ABI2", "DEVICE", "DISPLAY", "FINGERPRINT", "HARDWARE", "HOST", "ID", "MANUFACTURER", "MODEL", "PRODUCT", "SERIAL", "TAGS", "TYPE", "USER" };

		static readonly Dictionary<string, JavaClass> s_Classes = new Dictionary<string, JavaClass>();
		static readonly JavaObject s_Activity;
		static string s_Clipboard;

		static Java()
		{
			s_Activity = new JavaObject(Define("com.unity3d.player.UnityPlayerActivity", "android.app.Activity"), null);
			Define("com.unity3d.player.UnityPlayer").Field("currentActivity", () => s_Activity);
			Define("android.app.Activity", "android.content.Context");
			Define("android.content.Context")
				.Field("TELEPHONY_SERVICE", () => TelephonyService)
				.Field("WIFI_SERVICE", () => WifiService)
				.Instance("getContentResolver", "()Landroid/content/ContentResolver;", (self, a) => New("android.content.ContentResolver", null))
				.Instance("getPackageManager", "()Landroid/content/pm/PackageManager;", (self, a) => New("android.content.pm.PackageManager", null))
				.Instance("getSystemService", "(Ljava/lang/String;)Ljava/lang/Object;", (self, a) =>
					(string)a[0] == TelephonyService ? New("android.telephony.TelephonyManager", null)
					: (string)a[0] == WifiService ? New("android.net.wifi.WifiManager", null) : null);
			Define("android.content.ContentResolver");
			Define("android.provider.Settings$Secure")
				.Field("ANDROID_ID", () => AndroidId)
				// The device's id is the one SystemInfo.deviceUniqueIdentifier gives; other settings are unset.
				.Static("getString", "(Landroid/content/ContentResolver;Ljava/lang/String;)Ljava/lang/String;", a => (string)a[1] == AndroidId ? SystemInfo.deviceUniqueIdentifier : null);
			Define("android.content.pm.PackageManager")
				.Instance("hasSystemFeature", "(Ljava/lang/String;)Z", (self, a) => List("features").Contains((string)a[0]))
				.Instance("getPackageInfo", "(Ljava/lang/String;I)Landroid/content/pm/PackageInfo;", (self, a) =>
				{
					if (!List("packages").Contains((string)a[0])) throw new AndroidJavaException("android.content.pm.PackageManager$NameNotFoundException: " + a[0]);
					return New("android.content.pm.PackageInfo", a[0]);
				});
			Define("android.content.pm.PackageInfo");
			Define("android.telephony.TelephonyManager")
				.Instance("getDeviceId", "()Ljava/lang/String;", (self, a) => (string)Settings["imei"]);
			Define("android.net.wifi.WifiManager")
				.Instance("getConnectionInfo", "()Landroid/net/wifi/WifiInfo;", (self, a) => New("android.net.wifi.WifiInfo", null));
			Define("android.net.wifi.WifiInfo")
				.Instance("getMacAddress", "()Ljava/lang/String;", (self, a) => (string)Settings["macAddress"]);
			Define("java.util.Locale")
				.Static("getDefault", "()Ljava/util/Locale;", a => New("java.util.Locale", (string)Settings["locale"]))
				.Instance("getLanguage", "()Ljava/lang/String;", (self, a) => ((string)self.State).Split('_', '-')[0].ToLowerInvariant());
			s_Classes["android.os.Build"] = new JavaClass("android.os.Build", null, "build");
			s_Classes["android.os.Build$VERSION"] = new JavaClass("android.os.Build$VERSION", null, "version");

			// The game's Java plug-in.
			Define("com.sydaza.utils.Utils")
				.Static("getSystemInfo", "(" + ContextType + ")" + StringType, a => SystemInfoJson(Context(a[0])))
				.Static("isSMSAvailable", "(" + ContextType + ")Z", a => HasFeature(Context(a[0]), FeatureTelephony))
				.Static("isGpsAvailable", "(" + ContextType + ")Z", a => HasFeature(Context(a[0]), FeatureGps))
				.Static("showSMSComposer", "(" + ContextType + StringType + StringType + ")V", a =>
					StartActivity(Context(a[0]), "android.intent.action.SENDTO " + a[1] + " sms_body=" + a[2]))
				.Static("showEmailComposer", "(" + ContextType + StringType + StringType + StringType + "Z" + StringType + ")V", a =>
					StartActivity(Context(a[0]), "android.intent.action.SEND type=" + ((bool)a[4] ? "text/html" : "text/plain") + " to=" + a[1]
						+ " subject=" + a[2] + " text=" + a[3] + (string.IsNullOrEmpty((string)a[5]) ? "" : " stream=file://" + a[5])))
				.Static("setClipboardText", "(" + ContextType + StringType + ")V", a => { Context(a[0]); s_Clipboard = (string)a[1]; return null; })
				.Static("getClipboardText", "(" + ContextType + ")" + StringType, a => { Context(a[0]); return s_Clipboard ?? (string)Settings["clipboard"] ?? ""; })
				.Static("getEmailAddress", "(" + ContextType + ")" + StringType, a =>
				{
					Context(a[0]);
					JToken account = (Settings["accounts"] ?? new JArray()).FirstOrDefault(t => (string)t["type"] == GoogleAccount);
					return account == null ? null : (string)account["name"];
				});
		}

		static JavaClass Define(string name, string super = null)
		{
			return s_Classes[name] = new JavaClass(name, super, null);
		}

		static JavaObject New(string className, object state) { return new JavaObject(Find(className), state); }

		public static JavaClass Find(string name)
		{
			JavaClass c;
			if (!s_Classes.TryGetValue(name, out c)) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + name);
			return c;
		}

		/// <summary>The device settings, read at each question.</summary>
		public static JObject Settings
		{
			get
			{
				string file = Environment.GetEnvironmentVariable("STUB_DEVICE_SETTINGS");
				if (string.IsNullOrEmpty(file)) file = Path.Combine(Resources.Root, "DeviceSettings.json");
				using (JsonTextReader reader = new JsonTextReader(new StringReader(File.ReadAllText(file))) { DateParseHandling = DateParseHandling.None })
					return JObject.Load(reader);
			}
		}

		static List<string> List(string key)
		{
			return (Settings[key] ?? new JArray()).Select(t => (string)t).ToList();
		}

		static JavaObject Context(object arg)
		{
			JavaObject context = arg as JavaObject;
			if (context == null) throw new AndroidJavaException("java.lang.NullPointerException: context is null");
			return context;
		}

		static bool HasFeature(JavaObject context, string feature)
		{
			JavaObject packages = (JavaObject)context.Class.Invoke(context, false, "getPackageManager", "Ljava/lang/Object;", null);
			return (bool)packages.Class.Invoke(packages, false, "hasSystemFeature", "Z", new object[] { feature });
		}

		static object StartActivity(JavaObject context, string intent)
		{
			Debug.Log("Android: startActivity " + intent);
			return null;
		}

		static string SystemInfoJson(JavaObject context)
		{
			JavaClass build = Find("android.os.Build"), version = Find("android.os.Build$VERSION");
			JObject info = new JObject();
			info["version"] = new JObject
			{
				{ "code_name", (string)version.GetStatic("CODENAME", StringType) },
				{ "incremental", (string)version.GetStatic("INCREMENTAL", StringType) },
				{ "sdk_int", (int)version.GetStatic("SDK_INT", "I") }
			};
			foreach (string field in s_InfoBuildFields)
				info[field == "MANUFACTURER" ? "manufacture" : field.ToLowerInvariant()] = (string)build.GetStatic(field, StringType);
			info["isSupportSMS"] = HasFeature(context, FeatureTelephony);
			info["isSupportGPS"] = HasFeature(context, FeatureGps);
			return info.ToString(Formatting.None);
		}

		/// <summary>The JNI descriptor of a managed return or field type, as the engine maps it.</summary>
		public static string Descriptor(Type type)
		{
			// In this stub only bool, int, long, string and AndroidJavaObject types have a
			// descriptor; any other type, such as float or double, throws here, whereas Unity's
			// bridge also maps those primitive types.
			if (type == typeof(bool)) return "Z";
			if (type == typeof(int)) return "I";
			if (type == typeof(long)) return "J";
			if (type == typeof(string)) return StringType;
			if (typeof(AndroidJavaObject).IsAssignableFrom(type)) return "Ljava/lang/Object;";
			throw new Exception("JNI: Unknown return type '" + type + "'");
		}

		/// <summary>An argument as the Java side holds it: a handle gives its object.</summary>
		public static object ToJava(object arg)
		{
			// Only null, bool, int, long, string and AndroidJavaObject handles pass through in
			// this stub; other primitive arguments, such as float or double, throw here, unlike
			// Unity, which passes them to Java.
			if (arg == null || arg is bool || arg is int || arg is long || arg is string) return arg;
			if (arg is AndroidJavaObject && !(arg is AndroidJavaClass)) return ((AndroidJavaObject)arg).m_Object;
			throw new Exception("JNI: Unknown argument type '" + arg.GetType() + "'");
		}

		/// <summary>The JNI descriptor of a Java-side value; null for a null reference.</summary>
		public static string ValueDescriptor(object value)
		{
			if (value == null) return null;
			if (value is bool) return "Z";
			if (value is int) return "I";
			if (value is long) return "J";
			if (value is string) return StringType;
			return ((JavaObject)value).Class.Descriptor;
		}

		public static bool Accepts(string parameter, string given)
		{
			if (given == null) return parameter.StartsWith("L") || parameter.StartsWith("[");
			JavaClass c;
			return parameter == given || given.StartsWith("L") && s_Classes.TryGetValue(given.Substring(1, given.Length - 2).Replace('/', '.'), out c) && c.IsA(parameter);
		}

		/// <summary>Whether a call asking for `asked` finds a member declared as `declared`; an AndroidJavaObject takes any object but a string.</summary>
		public static bool Returns(string asked, string declared)
		{
			return asked == declared || asked == "Ljava/lang/Object;" && declared.StartsWith("L") && declared != StringType;
		}

		public static object ToManaged(object value)
		{
			return value is JavaObject ? new AndroidJavaObject((JavaObject)value) : value;
		}
	}

	/// <summary>The device settings, for the plug-in stand-ins that read the device (its accounts).</summary>
	public static class Device
	{
		public static JObject Settings { get { return Java.Settings; } }
	}
}
