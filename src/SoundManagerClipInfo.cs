using System;
using UnityEngine;

/// <summary>
/// One clip of a sound entry with the volume and pitch it is played at; a new entry plays at full
/// volume and normal pitch.
/// </summary>
[Serializable]
public class SoundManagerClipInfo
{
	public AudioClip audioClip;
	public float volume = 1f;
	public float playPitch = 1f;
}
