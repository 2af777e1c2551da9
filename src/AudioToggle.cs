/*
 * Binds a Toggle to the sound or music setting chosen by Audio. The Toggle handler flips the
 * setting whatever value it receives. Update disables the music toggle while music is paused for
 * device music.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class AudioToggle : MonoBehaviour
{
	public enum AudioSelection
	{
		Sound,
		Music
	}

	public AudioSelection Audio;

	void OnEnable()
	{
		bool state = false;
		
		switch(Audio)
		{
			case AudioSelection.Sound:
			state = SoundManager.Instance.IsSoundEnabled();
			break;
			case AudioSelection.Music:
			state = MusicManager.Instance.IsMusicEnabled();
			break;
		}
		
		Toggle toggle = GetComponent<Toggle>();
		// Syncing isOn before adding the listener keeps this initial assignment from calling
		// Toggle and flipping the stored setting.
		toggle.isOn = state;
		toggle.onValueChanged.AddListener(Toggle);
		toggle.OnDeselect(new BaseEventData(EventSystem.current));
	}
	
	void OnDisable()
	{
		Toggle toggle = GetComponent<Toggle>();
		toggle.onValueChanged.RemoveListener(Toggle);
	}

	private void Update()
	{
		if(Audio == AudioSelection.Music)
		{
			Toggle t = GetComponent<Toggle>();
			if(t != null)
			{
				t.interactable = !MusicManager.Instance.PausedForDeviceMusic;
			}
		}
	}

	public void Toggle(bool on)
	{
		switch(Audio)
		{
			case AudioSelection.Sound:
			SoundManager.Instance.ToggleSoundSetting();
			break;
			case AudioSelection.Music:
			MusicManager.Instance.ToggleMusicSetting();
			break;
		}
	}
}
