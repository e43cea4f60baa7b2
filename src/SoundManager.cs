/*
 * Keeps one global instance that plays named AudioClips on six fixed channels, each a Transform
 * whose AudioSource is assigned in the inspector. Awake publishes the instance and Start fills
 * SoundList from Resources, so the static methods work only after both have run. PlaySound swaps
 * the clip on a channel and starts it, returning the clip's length. Music and sound effects are
 * muted separately: muting stores each channel's volume in backupVolume and zeroes it, unmuting
 * writes the stored values back, and Volumn keeps a muted channel's stored value current.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
	private static SoundManager instance;
	public Transform sndBgm;
	public Transform sndBgs;
	public Transform sndHero;
	public Transform sndNpc;
	public Transform sndUi;
	public Transform sndVoice;

	private bool enableMusic = true;
	private bool enableSound = true;
	/// <summary>
	/// Saved volumes by channel: 0 music, 1 BGS, 2 hero, 3 NPC, 4 UI and 5 voice. A slot only
	/// matters while its group is muted.
	/// </summary>
	private float[] backupVolume = new float[6];

	/// <summary>
	/// Keyed by the clip's asset name, not its load path, so callers pass names such as
	/// sndHero_walk.
	/// </summary>
	private Dictionary<string, AudioClip> SoundList = new Dictionary<string, AudioClip>();
	/// <summary>
	/// The last value given to Volumn. It starts at 1 and is never read back from the channels.
	/// </summary>
	private static float volumn = 1;
	public static float Volumn
	{
		get {return volumn;}
		// Requires Awake to have run and all six channels to be assigned; writes the same value to
		// every unmuted channel and to the saved level of every muted one.
		set
		{
			if (instance.enableMusic) instance.sndBgm.audio.volume = value;
			else instance.backupVolume[0] = value;
			if (instance.enableSound)
			{
				instance.sndBgs.audio.volume = value;
				instance.sndHero.audio.volume = value;
				instance.sndNpc.audio.volume = value;
				instance.sndUi.audio.volume = value;
				instance.sndVoice.audio.volume = value;
			}
			else
			{
				for (int i = 1; i < 6; i++) instance.backupVolume[i] = value;
			}
			volumn = value;
		}
	}

	public static SoundManager Instance
	{
		get { return instance; }
	}

	public bool isEnableMusic
	{
		get { return enableMusic; }
	}

	public bool isEnableSound
	{
		get { return enableSound; }
	}
	
	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Loads one clip and adds it under its name. Returns false when the path yields no AudioClip,
	/// or when a clip with that name is already registered, in which case the first clip stays.
	/// </summary>
	bool Register(string path)
	{
		AudioClip audioClip = (AudioClip)Resources.Load(path, typeof(AudioClip));
		if (audioClip != null)
		{
			if (!SoundList.ContainsKey(audioClip.name))
			{
				SoundList.Add(audioClip.name, audioClip);
				return true;
			}
		}
        return false;
	}
	
	public void Start()
	{		
		// Runs after Awake, so the clip table is ready by the first frame. A PlaySound call made
		// before then finds no clip and returns 0.
		LoadResources();
    }
	
	public void LoadResources()
	{
		Register("Sound/sound_bgm_title");
		Register("Sound/sound_effect_battle_archer_normal");
		Register("Sound/sound_effect_battle_mon_pig_die");
		Register("Sound/sound_effect_battle_warrior_die");
		Register("Sound/sound_effect_battle_warrior_provoke");
		Register("Sound/sound_effect_battle_wizard_shot");
		Register("Sound/sound_effect_gold");
		Register("Sound/sound_effect_myland_archer");
		Register("Sound/se_battle_bear_die_001");
		Register("Sound/se_battle_bear_skill_002");
		Register("Sound/se_battle_bear_summon_001");
		Register("Sound/se_battle_common_meteor_hit_002");
		Register("Sound/se_battle_dragon_die_001");
		Register("Sound/se_battle_dragon_normal_attack_001");
		Register("Sound/se_battle_pig_die_001");
		Register("Sound/se_battle_pig_normal_attack_001");
		Register("Sound/se_battle_potion_heal_001");
		Register("Sound/snd_dropitem_gain");
		Register("Sound/sndHero_damage");
		Register("Sound/sndHero_dash");
		Register("Sound/sndHero_swing");
		Register("Sound/sndHero_walk");
		Register("Sound/sndNpc_damage");

    }

	public void EnableSound(bool val)
	{
		// A call that matches the current state returns at once, so muting twice cannot overwrite
		// the saved volumes with zeros.
		if (enableSound == val)	return;
		enableSound = !enableSound;

		if (enableSound)
		{
			sndBgs.audio.volume = backupVolume[1];
			sndHero.audio.volume = backupVolume[2];
			sndNpc.audio.volume = backupVolume[3];
			sndUi.audio.volume = backupVolume[4];
			sndVoice.audio.volume = backupVolume[5];
		}
		else
		{
			// Volumes are saved before they are zeroed, and unmuting restores exactly these
			// levels.
			backupVolume[1] = sndBgs.audio.volume;
			backupVolume[2] = sndHero.audio.volume;
			backupVolume[3] = sndNpc.audio.volume;
			backupVolume[4] = sndUi.audio.volume;
			backupVolume[5] = sndVoice.audio.volume;
			
			sndBgs.audio.volume = 0;
			sndUi.audio.volume = 0;
			sndVoice.audio.volume = 0;
			sndHero.audio.volume = 0;
			sndNpc.audio.volume = 0;
		}
	}

	public void EnableMusic(bool val)
	{
		// Uses the same guard and save-and-restore as EnableSound, but only for the music channel
		// and slot 0.
		if (enableMusic == val)	return;
		enableMusic = !enableMusic;

		if (enableMusic)
		{
			sndBgm.audio.volume = backupVolume[0];
		}
		else
		{
			backupVolume[0] = sndBgm.audio.volume;
			
			sndBgm.audio.volume =0;
		}
	}
	
	/// <summary>
	/// Returns false for any value other than the six listed channels.
	/// </summary>
	public static bool IsPlayingSound(SOUND channel)
	{
		switch (channel)
		{
			case SOUND.BGM:     return Instance.sndBgm.audio.isPlaying;
			case SOUND.BGS:     return Instance.sndBgs.audio.isPlaying;
			case SOUND.HERO:    return Instance.sndHero.audio.isPlaying;
			case SOUND.NPC:     return Instance.sndNpc.audio.isPlaying;
			case SOUND.UI:      return Instance.sndUi.audio.isPlaying;
			case SOUND.VOICE:   return Instance.sndVoice.audio.isPlaying;
		}
		
		return false;
	}
	
	public static void StopSound(SOUND channel)
	{
		// Returns without stopping anything when the instance or any of the listed channels is
		// missing.
		if (Instance == null || Instance.sndBgm == null || Instance.sndBgs == null || Instance.sndUi == null || Instance.sndVoice == null || Instance.sndHero == null)
		{
			return;
		}
		
		switch (channel)
		{
			case SOUND.BGM:    Instance.sndBgm.audio.Stop();    break;
			case SOUND.BGS:    Instance.sndBgs.audio.Stop();    break;
			case SOUND.HERO:   Instance.sndHero.audio.Stop();   break;
			case SOUND.NPC:    Instance.sndNpc.audio.Stop();    break;
			case SOUND.UI:     Instance.sndUi.audio.Stop();     break;
			case SOUND.VOICE:  Instance.sndVoice.audio.Stop();  break;
		}
	}
	
	public static void StopAllSound()
	{
		if (Instance == null) return;

		if(Instance.sndBgm != null)Instance.sndBgm.audio.Stop();
		if(Instance.sndBgs != null)Instance.sndBgs.audio.Stop();
		if(Instance.sndNpc != null)Instance.sndNpc.audio.Stop();
		if(Instance.sndHero != null)Instance.sndHero.audio.Stop();
		if(Instance.sndUi != null)Instance.sndUi.audio.Stop();
		if(Instance.sndVoice != null)Instance.sndVoice.audio.Stop();
	}

	/// <summary>
	/// Plays at the channel's current volume, so a muted channel stays silent. Only music loops.
	/// Returns the clip length in seconds, or 0 if the name is not registered.
	/// </summary>
	public static float PlaySound(SOUND channel, string name)
	{
		switch (channel)
		{
			case SOUND.BGM:     return PlaySound(channel, name, true, Instance.sndBgm.audio.volume);
			case SOUND.BGS:     return PlaySound(channel, name, false, Instance.sndBgs.audio.volume);
			case SOUND.HERO:    return PlaySound(channel, name, false, Instance.sndHero.audio.volume);
			case SOUND.NPC:     return PlaySound(channel, name, false, Instance.sndNpc.audio.volume);
			case SOUND.UI:      return PlaySound(channel, name, false, Instance.sndUi.audio.volume);
			case SOUND.VOICE:   return PlaySound(channel, name, false, Instance.sndVoice.audio.volume);
		}
		
		return 0;
	}
	
	/// <summary>
	/// Replaces whatever clip the channel holds and restarts it; vol overwrites the channel volume
	/// whatever the mute state. Example: PlaySound(SOUND.UI, "snd_dropitem_gain", false, 0.5f) sets
	/// UI to 0.5, plays the clip once and returns its length.
	/// </summary>
	public static float PlaySound(SOUND channel, string name, bool repeat, float vol)
	{
        AudioClip clip = null;
		if (Instance.SoundList.TryGetValue(name, out clip))
		{
			switch (channel)
			{
	    		case SOUND.BGM:
					Instance.sndBgm.audio.volume = vol;
					Instance.sndBgm.audio.clip = clip;
					Instance.sndBgm.audio.loop = repeat;
					Instance.sndBgm.audio.Play();
				break;
				case SOUND.BGS:
					Instance.sndBgs.audio.volume = vol;
					Instance.sndBgs.audio.clip = clip;
					Instance.sndBgs.audio.loop = repeat;
					Instance.sndBgs.audio.Play();
				break;
				case SOUND.HERO:
					Instance.sndHero.audio.volume = vol;
					Instance.sndHero.audio.clip = clip;
					Instance.sndHero.audio.loop = repeat;
					Instance.sndHero.audio.Play();
				break;
				case SOUND.NPC:
					Instance.sndNpc.audio.volume = vol;
					Instance.sndNpc.audio.clip = clip;
					Instance.sndNpc.audio.loop = repeat;
					Instance.sndNpc.audio.Play();
				break;
				case SOUND.UI:
					Instance.sndUi.audio.volume = vol;
					Instance.sndUi.audio.clip = clip;
					Instance.sndUi.audio.loop = repeat;
					Instance.sndUi.audio.Play();
				break;
				case SOUND.VOICE:
					Instance.sndVoice.audio.volume = vol;
					Instance.sndVoice.audio.clip = clip;
					Instance.sndVoice.audio.loop = repeat;
					Instance.sndVoice.audio.Play();
				break;
			}
			
			return clip.length;
		}
		return 0;
	}
}
