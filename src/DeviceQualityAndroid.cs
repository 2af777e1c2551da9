/*
 * Returns a new DeviceQuality, which defaults to high memory and a fast CPU.
 */
using UnityEngine;

public class DeviceQualityAndroid
{
    static public DeviceQualityManager.DeviceQuality GetCurrentDeviceQuality()
    {
        return new DeviceQualityManager.DeviceQuality();
    }
}
