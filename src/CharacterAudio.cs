/*
 * Plays a character's voice lines through SoundManager when it is clicked, and ignores clicks
 * while the last line is still playing. Each round plays random lines up to MaxNumRandomClips,
 * capped by the number of random clips, and then plays the set lines in order. The counters reset
 * after the set lines run out.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterBuilder))]
public class CharacterAudio : MonoBehaviour
{
	public int			MaxNumRandomClips;
	public GameObject	Button;
	
	public Character	Character { get; set; }
	public bool			Enabled  { get; set; }

	private int			LastRandomClip  { get; set; }
	private int			RandomClipCount { get; set; }
	private int			SetClipCount    { get; set; }

	private AudioSource CurrentClip { get; set; }

	private void Awake()
	{
		ResetParameters();
	}

	public void OnClick()
	{
		if (!gameObject.activeInHierarchy || !Enabled) return;
		
		if (Character != null)
		{
			if (CurrentClip == null || !CurrentClip.isPlaying)
			{
				if (RandomClipCount < MaxNumRandomClips && RandomClipCount < Character.RandomVoiceClips.Length && Character.RandomVoiceClips.Length > 0)
				{
					// An integer Range excludes its maximum, so delta is between 1 and Length−1
					// and the next index differs from the last. For example, with 4 clips, last 2
					// and delta 3, the index is (2+3)%4 = 1.
					int delta = UnityEngine.Random.Range(1, Character.RandomVoiceClips.Length);
					LastRandomClip = (LastRandomClip + delta) % Character.RandomVoiceClips.Length;
					
					Play(Character.RandomVoiceClips, LastRandomClip);
					RandomClipCount += 1;
					
					if (RandomClipCount >= MaxNumRandomClips || RandomClipCount >= Character.RandomVoiceClips.Length)
					{
						// Resets after the random quota only when the set lines are already used
						// up, for example when SetVoiceClips is empty.
						if (SetClipCount >= Character.SetVoiceClips.Length)
							ResetParameters();
					}
				}
				else if (SetClipCount < Character.SetVoiceClips.Length)
				{
					Play(Character.SetVoiceClips, SetClipCount);
					SetClipCount += 1;

					if (SetClipCount >= Character.SetVoiceClips.Length)
						ResetParameters();
				}
			}
		}
	}

	public void PlayRandomClip()
	{
		int index = UnityEngine.Random.Range(0, Character.RandomVoiceClips.Length);
		Play(Character.RandomVoiceClips, index);
	}

	private void Play(AudioClip[] clips, int index)
	{
		// An out-of-range index plays nothing and leaves CurrentClip unchanged.
		if (0 <= index && index < clips.Length)
			CurrentClip = SoundManager.Instance.PlaySound(clips[index], Character.Volume, false, false);
	}

	private void ResetParameters()
	{
		LastRandomClip  = 0;
		RandomClipCount = 0;
		SetClipCount    = 0;
		Enabled         = true;
	}
}
