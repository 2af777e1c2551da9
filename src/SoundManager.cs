/*
 * Plays one-shot and looping sound effects through a growing pool of AudioSource components on
 * this GameObject. Start builds a dictionary from ClickerSound values to the clips assigned in the
 * Inspector's SoundList. PlaySoundType resolves a value either to a random clip from one of
 * several lists or to its dictionary entry, and PlaySound picks a source to play it on. Start must
 * run before any sound plays, because PlaySoundType returns null while the dictionary is null. The
 * on/off setting lives in PlayerPrefs under "SoundSetting", and toggling it stops every pooled
 * source.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

/// <summary>
/// Inspector-facing container of single clips, grouped by the Header attributes. Start copies these
/// clips into the lookup dictionary, some under ClickerSound names that differ from the field name
/// (reset as critterKillVox, buyCasino as buyBunker, robots as robotApocalypse).
/// </summary>
[System.Serializable]
public class SoundList {

    [Header("UI")]
    public AudioClip selection;
    public AudioClip close;
    public AudioClip denomination;
    public AudioClip toggle;
    public AudioClip levelUpSmall;
    public AudioClip humanConvert;
    public AudioClip fairieGift;
    public AudioClip buyUpgrade;
    public AudioClip reset;
    public AudioClip buyCasino;
    public AudioClip storePurchase;
    public AudioClip nufPopup;
    public AudioClip celebration;
    public AudioClip wheelSpin;
    public AudioClip wheelBigWin;
    public AudioClip roomUpgrade;

    [Header("Doomsdays")]
    public AudioClip redButtonCoverOpen;
    public AudioClip redButton;
    public AudioClip siren;
    public AudioClip alarm;
    public AudioClip nuke;
    public AudioClip tsunami;
    public AudioClip volcano;
    public AudioClip meteor;
    public AudioClip ufo;
    public AudioClip locusts;
    public AudioClip monkeyDoomsday;
    public AudioClip zombies;
    public AudioClip robots;

    [Header("Rooms")]
    public AudioClip unlockWorkshop;
    public AudioClip unlockPower;
    public AudioClip unlockWater;
    public AudioClip unlockFood;
    public AudioClip unlockKitchen;
    public AudioClip unlockScience;
    public AudioClip unlockTraining;
    public AudioClip unlockHousing;
    public AudioClip unlockHobbies;
    public AudioClip unlockFun;

    [Header("Upgrades")]
    public AudioClip silverUpgrade;
    public AudioClip goldUpgrade;
    public AudioClip platinumUpgrade;

    [Header("IVI Drone")]
    public AudioClip droneExplode;
    public AudioClip droneFlying;
    public AudioClip dronePopup;
    public AudioClip wheelSpinCrazy;

    [Header("Space Base")]
    public AudioClip spaceBaseGatchaCreate;
    public AudioClip spaceBaseGatchaRocket;
    public AudioClip spaceBaseGatchaDuplicate;
    public AudioClip spaceBaseGoldCollect;

    [Header("Trophies")]
    public AudioClip silverTrophy;
    public AudioClip goldTrophy;
    public AudioClip platinumTrophy;

    [Header("Piggy Bank")]
    public AudioClip addGold;
    public AudioClip addGolds;
    public AudioClip breakPiggy;
    [Header("XMas")]
    public AudioClip christmasDoomsday;
    [Header("ChineseNewYear")]
    public AudioClip fireworksDoomsday;
}

public class SoundManager : MonoBehaviour {
    public AudioMixerGroup SFXGroup;
    public AudioMixerGroup ShowcaseSFXGroup;

    [Header("AUDIO SOURCES")]
    public List<AudioSource> soundSource;
    public AudioSource musicSource;

    [Header("MUSIC CLIP")]
    [Space(5)]
    public AudioClip musicClip;

    [Space(5)]
    [Header("SOUND CLIPS")]
    public SoundList soundList;

    [Space(5)]
    [Header("MENU TOGGLE SOUND CLIPS")]
    public List<AudioClip> toggleSoundList;

    [Header("MONKEY SOUND CLIPS")]
    [Space(5)]
    public List<AudioClip> monkeySoundList;

    [Space(5)]
    [Header("CRITTER SOUND CLIPS")]
    public List<AudioClip> critterSoundList;

    [Header("CRITTER VOX SOUND CLIPS")]
    [Space(5)]
    public List<AudioClip> critterVoxSoundList;

    [Space(5)]
    [Header("ROOM UPGRADE SOUND CLIPS")]
    public List<AudioClip> roomUpgradeSoundList;

    [Space(5)]
    [Header("ROOM UPGRADE SOUND CLIPS")]
    public TimedAudio[] timedAudioClips;

    /// <summary>
    /// Pairs a timed event with the vox clips that replace critterVoxSoundList while that event is
    /// current.
    /// </summary>
    [System.Serializable]
    public class TimedAudio {
        public TimedEvent.TimedEventID TimedEventId;
        public List<AudioClip> VoxAudioClips;
    }

    /// <summary>
    /// Filled once in Start and null until then.
    /// </summary>
    private Dictionary<ClickerSound, AudioClip> soundDictionary;

    private static SoundManager _instance;
    /// <summary>
    /// Located with FindObjectOfType on first access and cached; returns null if no SoundManager
    /// exists in the loaded scenes.
    /// </summary>
    public static SoundManager Instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType<SoundManager>();
			}
			return _instance;
		}
	}

    // Use this for initialization
    void Start() {
        // Dictionary.Add throws on a repeated key, so each ClickerSound may appear only once
        // below. Clips left unassigned are stored as null, and PlaySoundType later returns null
        // for them.
        soundDictionary = new Dictionary<ClickerSound, AudioClip>();
        soundDictionary.Add(ClickerSound.selection, soundList.selection);
        soundDictionary.Add(ClickerSound.close, soundList.close);
        soundDictionary.Add(ClickerSound.levelUpSmall, soundList.levelUpSmall);
        soundDictionary.Add(ClickerSound.humanConvert, soundList.humanConvert);
        soundDictionary.Add(ClickerSound.buyUpgrade, soundList.buyUpgrade);
        // PlaySoundType routes critterKillVox to GetRandomClip, so this entry is reached only
        // through GetSoundClip and StopSound.
        soundDictionary.Add(ClickerSound.critterKillVox, soundList.reset);
        soundDictionary.Add(ClickerSound.buyBunker, soundList.buyCasino);
        soundDictionary.Add(ClickerSound.storePurchase, soundList.storePurchase);
        soundDictionary.Add(ClickerSound.celebration, soundList.celebration);
        soundDictionary.Add(ClickerSound.wheelSpin, soundList.wheelSpin);
        soundDictionary.Add(ClickerSound.wheelBigWin, soundList.wheelBigWin);
        soundDictionary.Add(ClickerSound.redButtonCoverOpen, soundList.redButtonCoverOpen);
        soundDictionary.Add(ClickerSound.redButton, soundList.redButton);
        soundDictionary.Add(ClickerSound.siren, soundList.siren);
        soundDictionary.Add(ClickerSound.alarm, soundList.alarm);
        soundDictionary.Add(ClickerSound.nuke, soundList.nuke);
        soundDictionary.Add(ClickerSound.tsunami, soundList.tsunami);
        soundDictionary.Add(ClickerSound.volcano, soundList.volcano);
        soundDictionary.Add(ClickerSound.meteor, soundList.meteor);
        soundDictionary.Add(ClickerSound.ufo, soundList.ufo);
        soundDictionary.Add(ClickerSound.locusts, soundList.locusts);
        soundDictionary.Add(ClickerSound.monkeyDoomsday, soundList.monkeyDoomsday);
        soundDictionary.Add(ClickerSound.zombies, soundList.zombies);
        soundDictionary.Add(ClickerSound.robotApocalypse, soundList.robots);
        soundDictionary.Add(ClickerSound.workshop, soundList.unlockWorkshop);
        soundDictionary.Add(ClickerSound.power, soundList.unlockPower);
        soundDictionary.Add(ClickerSound.water, soundList.unlockWater);
        soundDictionary.Add(ClickerSound.food, soundList.unlockFood);
        soundDictionary.Add(ClickerSound.kitchen, soundList.unlockKitchen);
        soundDictionary.Add(ClickerSound.science, soundList.unlockScience);
        soundDictionary.Add(ClickerSound.training, soundList.unlockTraining);
        soundDictionary.Add(ClickerSound.housing, soundList.unlockHousing);
        soundDictionary.Add(ClickerSound.hobbies, soundList.unlockHobbies);
        soundDictionary.Add(ClickerSound.fun, soundList.unlockFun);
        soundDictionary.Add(ClickerSound.silverUpgrade, soundList.silverUpgrade);
        soundDictionary.Add(ClickerSound.goldUpgrade, soundList.goldUpgrade);
        soundDictionary.Add(ClickerSound.platinumUpgrade, soundList.platinumUpgrade);
        soundDictionary.Add(ClickerSound.droneExplode, soundList.droneExplode);
        soundDictionary.Add(ClickerSound.droneFlying, soundList.droneFlying);
        soundDictionary.Add(ClickerSound.dronePopup, soundList.dronePopup);
        soundDictionary.Add(ClickerSound.wheelSpinCrazy, soundList.wheelSpinCrazy);
        soundDictionary.Add(ClickerSound.spaceBaseGatchaCreate, soundList.spaceBaseGatchaCreate);
        soundDictionary.Add(ClickerSound.spaceBaseGatchaRocket, soundList.spaceBaseGatchaRocket);
        soundDictionary.Add(ClickerSound.spaceBaseGatchaDuplicate, soundList.spaceBaseGatchaDuplicate);
        soundDictionary.Add(ClickerSound.spaceBaseGoldCollect, soundList.spaceBaseGoldCollect);
        soundDictionary.Add(ClickerSound.silverTrophy, soundList.silverTrophy);
        soundDictionary.Add(ClickerSound.goldTrophy, soundList.goldTrophy);
        soundDictionary.Add(ClickerSound.platinumTrophy, soundList.platinumTrophy);
        soundDictionary.Add(ClickerSound.piggyBankAddGold, soundList.addGold);
        soundDictionary.Add(ClickerSound.piggyBankBuyAllAddGold, soundList.addGolds);
        soundDictionary.Add(ClickerSound.breakPiggy, soundList.breakPiggy);
        soundDictionary.Add(ClickerSound.xmasDoomsDay, soundList.christmasDoomsday);
        soundDictionary.Add(ClickerSound.fireworksDoomsDay, soundList.fireworksDoomsday);

        // Only assigns the music clip; nothing here starts playback.
        if(musicSource != null && musicClip != null) {
            musicSource.clip = musicClip;
        }
        soundSource = new List<AudioSource>();
    }

    /// <summary>
    /// The guards run in order: no dictionary (before Start), sound disabled, or no pool each
    /// return null. Five values (critterKill, critterKillVox, toggle, nufPopup, roomUpgrade) are
    /// drawn at random from lists and never read from the dictionary. Any other value must be a
    /// dictionary key with a non-null clip, or nothing plays.
    /// </summary>
    public AudioSource PlaySoundType(ClickerSound value, float volume = 0.3f, bool isShowcase = false, bool overridePrevious = false) {
        if(soundDictionary == null) return null;
        if(!IsSoundEnabled()) return null;
        if(soundSource == null) return null;
        AudioClip sound = null;
        if(value == ClickerSound.critterKill) {
            sound = GetRandomClip(ClickerSound.critterKill);
        } else if(value == ClickerSound.critterKillVox) {
            sound = GetRandomClip(ClickerSound.critterKillVox);
        } else if(value == ClickerSound.toggle) {
            sound = GetRandomClip(ClickerSound.toggle);
        } else if(value == ClickerSound.nufPopup) {
            sound = GetRandomClip(ClickerSound.nufPopup);
        } else if(value == ClickerSound.roomUpgrade) {
            sound = GetRandomClip(ClickerSound.roomUpgrade);
        } else if(soundDictionary.ContainsKey(value)) {
            sound = soundDictionary[value];
        }

        if(sound == null) return null;

        return PlaySound(sound, volume, isShowcase, overridePrevious);
    }

    /// <summary>
    /// Returns null for a type with no list. For critterKillVox, an active timed event takes
    /// precedence: the first timedAudioClips entry with the event's ID supplies the clips. If that
    /// entry's list is empty or no entry matches, the result is null, with no fallback to
    /// critterVoxSoundList. That list is used only when there is no current event or
    /// timedAudioClips is null.
    /// </summary>
    private AudioClip GetRandomClip(ClickerSound type) {
        List<AudioClip> acl = null;
        if(type == ClickerSound.critterKill)
            acl = critterSoundList;
        else if(type == ClickerSound.critterKillVox) {
            TimedEvent te = TimeLockManager.Instance.GetCurrentTimedEvent();
            if(te != null && timedAudioClips != null) {
                for(int i = 0; i < timedAudioClips.Length; i++) {
                    if(timedAudioClips[i].TimedEventId == te.ID) {
                        if(timedAudioClips[i].VoxAudioClips != null && timedAudioClips[i].VoxAudioClips.Count > 0) {
                            acl = timedAudioClips[i].VoxAudioClips;
                        }
                        break;
                    }
                }
            } else {
                acl = critterVoxSoundList;
            }
        } else if(type == ClickerSound.toggle)
            acl = toggleSoundList;
        else if(type == ClickerSound.nufPopup)
            acl = monkeySoundList;
        else if(type == ClickerSound.roomUpgrade)
            acl = roomUpgradeSoundList;

        if(acl != null)
            return acl[UnityEngine.Random.Range(0, acl.Count)];

        return null;
    }

    /// <summary>
    /// Sources are chosen in this order. With overridePrevious, a source already playing this same
    /// clip is restarted. Otherwise the first idle source is reused. If every source is busy, a new
    /// AudioSource is added to this GameObject and to the pool, so the pool grows to the peak
    /// number of overlapping sounds.
    /// </summary>
    public AudioSource PlaySound(AudioClip sound, float volume = 0.3f, bool isShowcase = false, bool overridePrevious = false) {
        if(!IsSoundEnabled()) return null;
        if(sound != null) {
            AudioSource specificSS = null;

            //If we want to override the current usage of this sound in a game then search for it on any of the already active audio sources
            if(overridePrevious)
                specificSS = soundSource.Find(item => item.isPlaying && item.clip == sound);

            //Then start looking for sounds that arent actually being used already
            if(specificSS == null)
                specificSS = soundSource.Find(item => !item.isPlaying);//First try to get a sound that arent displaying anything

            //If we still dont have a valid AudioSource then we create one
            if(specificSS == null) {
                specificSS = gameObject.AddComponent<AudioSource>(); //Otherwise create one
                soundSource.Add(specificSS);
            }
            
            // If neither mixer group is set, a reused source keeps whatever group it was routed to
            // before.
            if(isShowcase && ShowcaseSFXGroup != null) {
                specificSS.outputAudioMixerGroup = ShowcaseSFXGroup;
            } else if(SFXGroup != null) {
                specificSS.outputAudioMixerGroup = SFXGroup;
            }

            specificSS.volume = volume;
            // Pitch and loop are reset because a reused source may have been left looping by the
            // looped PlaySoundType overload.
            specificSS.pitch = 1;
            specificSS.clip = sound;
            specificSS.loop = false;
            specificSS.Play();
            return specificSS;
        }
        return null;
    }

    /// <summary>
    /// Loop is switched on after Play because the base path always sets loop to false; the returned
    /// source keeps looping until it is stopped.
    /// </summary>
    public AudioSource PlaySoundType(ClickerSound value, bool looped, float volume = 0.3f, bool isShowcase = false, bool overwritePrevious = false) {
        AudioSource ss = PlaySoundType(value, volume, isShowcase, overwritePrevious);
        if(ss != null) {
            ss.loop = looped;
        }
        return ss;
    }

    /// <summary>
    /// Returns only dictionary-mapped clips: the random-list types yield null, and critterKillVox
    /// yields the reset clip.
    /// </summary>
    public AudioClip GetSoundClip(ClickerSound value) {
        if(soundDictionary.ContainsKey(value))
            return soundDictionary[value];
        return null;
    }

    /// <summary>
    /// Stops only the first playing source found with the mapped clip, so overlapping copies of the
    /// same sound keep playing. Values drawn from random lists cannot be stopped here, because they
    /// have no dictionary entry.
    /// </summary>
    public void StopSound(ClickerSound value) {
        if(soundSource == null) return;
        if(!soundDictionary.ContainsKey(value)) return;
        AudioClip clip = soundDictionary[value];
        AudioSource ac = soundSource.Find(item => item.clip == clip && item.isPlaying);
        if(ac != null) {
            ac.Stop();
        }
    }

    public bool IsSoundEnabled() {
        // Defaults to 1 (enabled) when the key has never been written; any stored value other than
        // 1 counts as disabled.
        return PlayerPrefs.GetInt("SoundSetting", 1) == 1;
    }

    public void ToggleSoundSetting() {
        // Writes 0 when currently enabled and 1 otherwise, then stops every pooled source whatever
        // the new state is.
        PlayerPrefs.SetInt("SoundSetting", IsSoundEnabled() ? 0 : 1);
        if(soundSource != null) {
            foreach(AudioSource s in soundSource) {
                if(s != null) s.Stop();
            }
        }
        ClearSounds();
    }

    public void ClearSounds() {
        if(musicSource != null) {
            soundSource.Clear();
        }
    }
}
