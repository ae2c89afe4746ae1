// Stand-in for Unity's Java bridge (AndroidJavaClass, AndroidJavaObject) and for the game's Android
// activity behind "com.unity3d.player.UnityPlayer".currentActivity. The activity knows the Java
// methods that the C# side calls, with their argument counts, and records each call in Calls for the
// host to read; any other name or count throws, as the bridge does. It never answers by itself: the
// host plays the SDK's answers by sending messages to the "PlatformListener" object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message)
        {
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        // The stand-in holds no Java reference, so there is nothing to release.
        public void Dispose()
        {
        }

        public virtual void Call(string methodName, params object[] args)
        {
            throw new AndroidJavaException("java.lang.NoSuchMethodError: " + methodName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        private readonly string m_className;

        public AndroidJavaClass(string className)
        {
            m_className = className;
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (m_className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
            {
                return (FieldType)(object)AndroidActivity.instance;
            }
            throw new AndroidJavaException("java.lang.NoSuchFieldError: " + m_className + "." + fieldName);
        }
    }

    public class AndroidActivity : AndroidJavaObject
    {
        public static readonly AndroidActivity instance = new AndroidActivity();

        private static readonly Dictionary<string, int> s_methods = new Dictionary<string, int>
        {
            { "MOBGameLogin", 0 },
            { "MOBGameLogout", 0 },
            { "SetMobUserConfig", 4 },
            { "MOBGamePayWithOrder", 1 },
            { "FBShareImage", 1 },
            { "DownLoadGame", 2 },
            { "GotoGooglePlay", 0 },
            { "InstallApk", 0 },
        };

        /// <summary>Every call the game made, in order: the method name, then its arguments.</summary>
        public readonly List<object[]> Calls = new List<object[]>();

        public override void Call(string methodName, params object[] args)
        {
            int count;
            if (!s_methods.TryGetValue(methodName, out count) || count != args.Length)
            {
                base.Call(methodName + " with " + args.Length + " arguments", args);
            }
            object[] call = new object[args.Length + 1];
            call[0] = methodName;
            args.CopyTo(call, 1);
            Calls.Add(call);
        }
    }
}
