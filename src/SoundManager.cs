/*
 * Plays named one-shot sound effects defined in a SoundManagerConfig asset. PlaySound forwards to
 * the instance set in Awake, which finds the first entry with the identifier and picks one of its
 * clips at random. The clip plays on a temporary AudioSource object that a coroutine destroys
 * after the clip's length. With ExecuteInEditMode, Awake also runs in the editor, but the object
 * is kept across scene loads only while playing.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class SoundManager : MonoBehaviour {
#region - Configuration

    static SoundManager sharedManager = null;

    public SoundManagerConfig config;

    #endregion

    #region Unity Lifecycle
    void Awake() {
        sharedManager = this;
        if (Application.isPlaying) {
            DontDestroyOnLoad(this.gameObject);
        }
    }

    void _PlayAudio(string identifier) {
        if (config.debugMode) Debug.Log("Play Clip: " + identifier);
        if (identifier == null || identifier.Length == 0) {
            Debug.Log("Cannot play (null) sound");
            return;
        }
        // Linear search: the first entry with a matching identifier wins, and later duplicates are
        // never played.
        foreach (var setting in config.soundConfiguration) {
            if (setting.identifier == identifier) {
                SoundManagerClipInfo clipInfo;
                if (setting.clips.Length > 1) {
                    // The integer Random.Range excludes its upper bound, so any index from 0 to
                    // Length-1 can be picked.
                    var index = UnityEngine.Random.Range(0, setting.clips.Length);
                    clipInfo = setting.clips[index];
                }
                else {
                    // An entry with an empty clips array would throw here; new entries start with
                    // one clip, and RemoveLastClip never drops below one.
                    clipInfo = setting.clips[0];
                }
                if (clipInfo.audioClip == null) {
                    Debug.LogError(identifier + " has an unassigned audio clip");
                }
                else {
                    IEnumerator player = PlayClipAtPoint(clipInfo.audioClip, Vector3.zero, clipInfo.volume, clipInfo.playPitch);
                    StartCoroutine(player);
                }
                return;
            }
        }
        Debug.LogError("Sound indentifier: " + identifier + " not found");
    }

    IEnumerator PlayClipAtPoint(AudioClip clip, Vector3 position, float volume, float pitch) {
        GameObject tempGO = new GameObject("One Shot Audio");
        tempGO.transform.position = position;
        tempGO.hideFlags = HideFlags.HideAndDontSave;
        AudioSource aSource = tempGO.AddComponent<AudioSource>();
        aSource.clip = clip;
        aSource.volume = volume;
        aSource.pitch = pitch;
        aSource.Play();
        DontDestroyOnLoad(tempGO);
        // Waits the clip's nominal length in scaled time, whatever the pitch, before destroying
        // the object.
        yield return new WaitForSeconds(clip.length);
        Destroy(tempGO);
    }
    #endregion

    /// <summary>
    /// Throws NullReferenceException if no SoundManager has awoken yet.
    /// </summary>
    public static void PlaySound(string identifier) {
        sharedManager._PlayAudio(identifier);
    }
}
[Serializable]
public class SoundManagerEntry {
    public string identifier;
    public SoundManagerClipInfo[] clips;

    /// <summary>
    /// Every new entry starts with one blank clip, which _PlayAudio relies on.
    /// </summary>
    public SoundManagerEntry() {
        clips = new SoundManagerClipInfo[1];
        clips[0] = new SoundManagerClipInfo();
    }

    /// <summary>
    /// Grows the array by one, copying the existing clips and appending a blank one.
    /// </summary>
    public void AddClip() {
        var series = new SoundManagerClipInfo[clips.Length + 1];
        clips.CopyTo(series, 0);
        series[series.Length - 1] = new SoundManagerClipInfo();
        clips = series;
    }

    public void RemoveLastClip() {
        if (clips.Length > 1) {
            var list = new List<SoundManagerClipInfo>(clips);
            list.RemoveAt(list.Count - 1);
            clips = list.ToArray();
        }
    }
}
