// Stand-in for the engine's device and editor helpers (UnityEngine): SystemInfo, QualitySettings,
// Handheld (vibration recorded), Gizmos (nothing drawn), and the namespaces UnityEngine.Assertions and
// UnityEngine.Networking that the scripts import.
namespace UnityEngine
{
    public enum DeviceType
    {
        Handheld,
    }

    public static class SystemInfo
    {
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        public static string deviceUniqueIdentifier { get { return "00000000-0000-0000-0000-000000000000"; } }
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            Host.Record("vibrate", "Vibrate");
        }
    }

    public static class Gizmos
    {
        public static Color color
        {
            set { }
        }

        public static void DrawLine(Vector3 _from, Vector3 _to)
        {
        }
    }
}

namespace UnityEngine.Assertions
{
    // Imported by a script that calls none of it.
    internal static class Assert
    {
    }
}

namespace UnityEngine.Networking
{
    // Imported by a script that calls none of it.
    internal static class UnityWebRequest
    {
    }
}
