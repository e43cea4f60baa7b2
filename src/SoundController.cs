/*
 * Routes Messenger broadcasts to the AudioSources under this object, acting either as a music
 * player or as an effect spawner according to type. OnEnable subscribes the handlers for that role
 * and applies the saved volume, and OnDisable removes the same set. In BGM mode PlayBGM and
 * StopBGM share soundStack, so stopping the top track resumes the one below it, and emptying the
 * stack silences every child. In FX mode each request spawns a pooled prefab instead of using the
 * children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

public class SoundController : MonoBehaviour
{
    [Serializable]
    public enum SoundType
    {
        BGM,
        FX,
    }

    /// <summary>
    /// Set in the inspector. It must not change while the component is enabled, because OnDisable
    /// removes the handlers that the current value selects.
    /// </summary>
    public SoundType type;

    XSUIState state;

    /// <summary>
    /// The saved level for this controller's role. It is read from SettingPrefs on every access, so
    /// it always follows the current setting.
    /// </summary>
    float ratio
    {
        get { return type == SoundType.BGM ? SettingPrefs.Instance.BGMRatio : SettingPrefs.Instance.FXRatio; }
    }

    private AudioSource[] sounds;
    /// <summary>
    /// Names of BGM sources in play order, with the audible one on top. A name pushed twice needs
    /// two matching stops before it leaves the stack.
    /// </summary>
    Stack<string> soundStack = new Stack<string>();

    private void Awake()
    {
        // Inactive children are included because ClearBGM deactivates them and PlayBGM must still
        // find them. Awake runs before OnEnable, so sounds is filled before the first
        // RefreshVolume.
        sounds = GetComponentsInChildren<AudioSource>(true);
        state = GetComponent<XSUIState>();
    }

    void Start()
    {
    }


    void Update()
    {
    }

    private void OnEnable()
    {
        Messenger<SoundType, float>.AddListener("RefreshVolume", RefreshVolume);
        switch (type)
        {
            case SoundType.BGM:
                Messenger<string>.AddListener("PlaySound", PlayBGM);
                Messenger<string>.AddListener("StopSound", StopBGM);
                Messenger.AddListener("ClearBGM", ClearBGM);
                break;
            case SoundType.FX:
                Messenger<string, bool>.AddListener("PlayFXSound", PlayFXSound);
                break;
        }

        // Applies the current ratio at once rather than waiting for the next RefreshVolume
        // broadcast.
        RefreshVolume(type, ratio);
    }

    void OnDisable()
    {
        Messenger<SoundType, float>.RemoveListener("RefreshVolume", RefreshVolume);
        switch (type)
        {
            case SoundType.BGM:
                Messenger<string>.RemoveListener("PlaySound", PlayBGM);
                Messenger<string>.RemoveListener("StopSound", StopBGM);
                Messenger.RemoveListener("ClearBGM", ClearBGM);
                break;
            case SoundType.FX:
                Messenger<string, bool>.RemoveListener("PlayFXSound", PlayFXSound);
                break;
        }
    }

    void RefreshVolume(SoundType type, float volume)
    {
        if (sounds == null) return;

        // RefreshVolume reaches both kinds of controller, and only the one whose role matches
        // applies it.
        if (this.type != type) return;

        for (int i = 0; i < sounds.Length; i++)
        {
            sounds[i].volume = volume;
        }
    }

    void ClearBGM()
    {
        soundStack.Clear();
        for (int i = 0; i < sounds.Length; i++)
            sounds[i].gameObject.SetActive(false);
    }

    void PlayBGM(string name)
    {
        foreach (AudioSource go in sounds)
        {
            // Matches on the GameObject name of the AudioSource. An unknown name plays nothing and
            // pushes nothing.
            if (go.name == name)
            {
                // When an XSUIState is present, activation is handed to it by name; otherwise only
                // the matching object is switched on.
                if (state != null)
                    state.SetActive(name);
                else
                    go.gameObject.SetActive(true);
                if (!go.isPlaying)
                {
                    go.Play();
                }

                soundStack.Push(name);
                break;
            }
        }
    }

    void StopBGM(string name)
    {
        if (soundStack.Count <= 0) return;

        // Only the track on top can be stopped. Example: Play A then Play B gives [A, B]; Stop A
        // is ignored; Stop B pops B and resumes A; a further Stop A empties the stack and runs
        // ClearBGM.
        if (soundStack.Peek() == name)
        {
            soundStack.Pop();

            if (soundStack.Count <= 0)
            {
                ClearBGM();
                return;
            }

            string soundName = soundStack.Peek();

            foreach (AudioSource go in sounds)
            {
                if (go.name == soundName)
                {
                    if (state != null)
                        state.SetActive(soundName);

                    if (!go.isPlaying)
                        go.Play();
                    break;
                }
            }
        }
    }

    void PlayFXSound(string name, bool isVoice)
    {
        // Effects load from the effect folder and voices from the voice folder, each joined with
        // name.
        string path = "Prefab/Effect/Play/";

        if (isVoice)
        {
            path = "Prefab/Sound/Voice/";
        }

        GameObject go = ResourceHelper.Load(path + name) as GameObject;
        if (go != null && PoolManager.Pools["Audio"] != null)
        {
            Transform random = PoolManager.Pools["Audio"].Spawn(go.transform, Vector3.zero, Quaternion.identity);
            random.gameObject.SetActive(true);
            AudioSource source = random.GetComponent<AudioSource>();
            source.audio.time = 0;
            // A panLevel of 0 makes the source play as 2D, so spawning at the origin does not
            // change how loud it is.
            source.panLevel = 0;
            source.enabled = true;
            source.audio.Stop();
            source.audio.Play();
            source.volume = SettingPrefs.Instance.FXRatio;
        }
        else
        {
            Debug.LogError("NotExist PlayFXSound : " + name);
        }
    }

    /// <summary>
    /// Only sets the FX ratio as the volume on t and on its active child sources; it starts no
    /// playback. Returns early if t is null or SettingPrefs does not exist yet.
    /// </summary>
    public static void PlayObjectSound(Transform t)
    {
        if (t == null) return;

        if (SettingPrefs.Instance == null) return;

        AudioSource source = t.GetComponent<AudioSource>();
        if (source != null)
        {
            source.volume = SettingPrefs.Instance.FXRatio;
        }

        AudioSource[] sources = t.GetComponentsInChildren<AudioSource>();

        foreach (AudioSource s in sources)
        {
            s.volume = SettingPrefs.Instance.FXRatio;
        }
    }
}
