/*
 * Contract to register a GameObject and method by name for audio callbacks, and to report whether
 * it is active.
 */
using UnityEngine;

public interface IDeviceMusicChangeListener
{
    void RegisterAudioEventCallback(string gameobjectReceiverName, string methodReceiverName);
    bool IsActive();
}
