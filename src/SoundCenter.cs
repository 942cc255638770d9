using System;
using UnityEngine;

/// <summary>
/// Plays the game's sounds by name on its AudioSource, and hands each one to the
/// VibrationSettings beside it so that the phone vibrates with it.
/// </summary>
public class SoundCenter : MonoBehaviour
{
    public static SoundCenter Instance;
    public AudioClip[] Sounds;

    void Awake()
    {
        Instance = this;
    }

    public void PlaySound(string name, bool loop = false, float pitch = 1)
    {
        AudioSource source = GetComponent<AudioSource>();
        source.clip = Array.Find(Sounds, clip => clip.name == name);
        source.loop = loop;
        source.pitch = pitch;
        source.Play();
        GetComponent<VibrationSettings>().PlayVibrationForSound(name);
    }
}
