// Stand-in for Unity's XRSettings: a device can be asked for by name, but no headset is present, so XR never turns on.
namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static string loadedDeviceName { get; internal set; } = "";

        // Enabling is refused while no device is present.
        public static bool enabled
        {
            get => false;
            set { }
        }

        public static void LoadDeviceByName(string deviceName) => loadedDeviceName = deviceName ?? "";
    }
}
