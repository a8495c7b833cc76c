// Stand-in for the engine's Application (UnityEngine): platform values set by the Host, URLs and
// quitting recorded, screenshots written as a blank placeholder picture.
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork,
    }

    public static class Application
    {
        // The smallest valid PNG: one transparent pixel.
        private static readonly byte[] BLANK_PNG =
        {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
            0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x06, 0x00, 0x00, 0x00, 0x1F, 0x15, 0xC4,
            0x89, 0x00, 0x00, 0x00, 0x0B, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0x60, 0x00, 0x02, 0x00,
            0x00, 0x05, 0x00, 0x01, 0x7A, 0x5E, 0xAB, 0x3F, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44,
            0xAE, 0x42, 0x60, 0x82,
        };

        internal static bool s_offline;
        internal static bool s_quitRequested;

        public static bool isEditor { get; internal set; }
        public static bool isPlaying { get { return true; } }
        public static string persistentDataPath { get; internal set; } = "";
        public static int targetFrameRate { get; set; } = -1;
        public static string bundleIdentifier { get { return "com.example.game"; } }

        public static NetworkReachability internetReachability
        {
            get { return s_offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static void OpenURL(string _url)
        {
            Host.Record("url", _url);
        }

        public static void Quit()
        {
            // Only sets a flag in this stub; Unity's call ends the running player.
            s_quitRequested = true;
        }

        public static void CaptureScreenshot(string _path)
        {
            string path = Path.IsPathRooted(_path) ? _path : Path.Combine(persistentDataPath, _path);
            // Writes the fixed placeholder picture in this stub, unlike Unity, which saves what
            // the screen shows.
            File.WriteAllBytes(path, BLANK_PNG);
        }
    }
}
