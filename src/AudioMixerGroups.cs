/*
 * Serializable group of three mixer group references, for effects, UI and music, edited in the
 * inspector of the component that holds it.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public class AudioMixerGroups
{
	public AudioMixerGroup Sfx;
	public AudioMixerGroup Ui;
	public AudioMixerGroup Music;
}
