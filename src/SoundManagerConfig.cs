/*
 * Asset holding the sound entries that SoundManager searches by identifier. AddSound appends a
 * blank entry, and Sort orders the entries by identifier.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "SoundManagerConfig", menuName = "Assets/Sound Manager Configuration", order = 1)]
public class SoundManagerConfig : ScriptableObject {
    public bool debugMode;
    public SoundManagerEntry[] soundConfiguration;

    public void AddSound() {
        SoundManagerEntry[] series;
        // A null array becomes a one-element array instead of throwing.
        if (soundConfiguration == null) series = new SoundManagerEntry[1];
        else {
            series = new SoundManagerEntry[soundConfiguration.Length + 1];
            soundConfiguration.CopyTo(series, 0);
        }
        series[series.Length - 1] = new SoundManagerEntry();
        soundConfiguration = series;
    }

    public void Sort() {
        var list = new List<SoundManagerEntry>(soundConfiguration);
        // string.Compare is culture-sensitive and puts null identifiers first.
        list.Sort((SoundManagerEntry x, SoundManagerEntry y) => { return string.Compare(x.identifier, y.identifier); });
        soundConfiguration = list.ToArray();
    }
}
