// Stand-in for what the phone gives the engine: touches, the gyroscope, the platform, the screen and the
// hosting Android activity. The start sets the input; AndroidJavaObject.Call prints the call it would make.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static Gyroscope gyro = new Gyroscope();

        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }

    public enum TouchPhase
    {
        Moved
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 deltaPosition;
    }

    public class Gyroscope
    {
        public bool enabled;
        public float updateInterval;
        public Vector3 rotationRate;
    }

    public static class SystemInfo
    {
        public static bool supportsGyroscope = true;
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android
    }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
    }

    public enum ScreenOrientation
    {
        Portrait,
        LandscapeLeft
    }

    public static class Screen
    {
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
    }

    public class AndroidJavaObject : IDisposable
    {
        readonly string javaName;

        public AndroidJavaObject(string className)
        {
            javaName = className;
        }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject
        {
            return (T)new AndroidJavaObject(javaName + "." + fieldName);
        }

        public void Call(string methodName, params object[] args)
        {
            Console.WriteLine("[Android] " + javaName + "." + methodName + "(" + string.Join(", ", args.Select(a => "\"" + a + "\"")) + ")");
        }

        // There is no Java side here, so there is no reference to release.
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
