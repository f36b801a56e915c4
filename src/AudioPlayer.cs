using UnityEngine;
using System;

/// <summary>
/// Plays the game's sounds by clip name.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
    public static AudioPlayer instance;
    public AudioClip[] clips;

    AudioSource source;

    void Awake()
    {
        instance = this;
        source = gameObject.AddComponent<AudioSource>();
    }

    public void playSound(string soundName)
    {
        AudioClip clip = Array.Find(clips, c => c.name == soundName);
        if (clip == null)
        {
            Debug.LogWarning("No sound " + soundName);
            return;
        }
        source.PlayOneShot(clip);
    }

    /// <summary>
    /// Makes a child AudioSource under parent for the clip, playing it at once when play is set.
    /// </summary>
    public AudioSource createSoundSource(Transform parent, float minDistance, float volume, AudioClip clip, bool loop, bool play)
    {
        GameObject go = new GameObject(clip.name);
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        AudioSource sound = go.AddComponent<AudioSource>();
        sound.minDistance = minDistance;
        sound.volume = volume;
        sound.clip = clip;
        sound.loop = loop;
        if (play)
        {
            sound.Play();
        }
        return sound;
    }
}
