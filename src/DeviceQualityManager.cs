/*
 * Exposes the device's memory and CPU capability through a scene singleton that is found on first
 * use. The first read of Instance searches the scene for the component and, if it finds one, fills
 * CurrentDevice from DeviceQualityAndroid. Until that read happens, CurrentDevice is null.
 */
using UnityEngine;

public class DeviceQualityManager : MonoBehaviour
{
    public enum MemoryCapability
    {
        Low,
        High
    }

    public enum CPUCapability
    {
        Slow,
        Fast
    }

    public class DeviceQuality
    {
        public DeviceQuality()
        {
            MemoryCapability = MemoryCapability.High;
            CPUCapability = CPUCapability.Fast;
        }

        public MemoryCapability MemoryCapability
        {
            get;
            set;
        }

        public CPUCapability CPUCapability
        {
            get;
            set;
        }
    }

    public DeviceQualityManager()
    {
    }

    static private DeviceQualityManager s_instance;

    static public DeviceQualityManager Instance
    {
        get
        {
            // If the lookup fails, s_instance stays null, so each later read searches the scene
            // again and may still return null.
            if (s_instance == null)
            {
                s_instance = GameObject.FindObjectOfType<DeviceQualityManager>();
                if (s_instance != null)
                {
                    s_instance.Initialise();
                }
            }

            return s_instance;
        }
    }

    public DeviceQuality CurrentDevice
    {
        get;
        private set;
    }

    private void Initialise()
    {
        CurrentDevice = DeviceQualityAndroid.GetCurrentDeviceQuality();
    }
}
