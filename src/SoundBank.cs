using System;
using UnityEngine;

/// <summary>
/// The clips of one ClipType, played through one AudioSource. play() takes the next clip in turn,
/// or a random one when randomOrder is set; play(i) plays clip i.
/// </summary>
[Serializable]
public class SoundBank
{
    public ClipType type;
    public AudioClip[] clips;
    public AudioSource audSource;
    public bool randomOrder;
    public bool loop;
    protected int nextClip;

    public void init()
    {
        nextClip = 0;
        audSource.loop = loop;
    }

    public bool isPlaying()
    {
        return audSource.isPlaying;
    }

    public void setPitch(float pitch)
    {
        audSource.pitch = pitch;
    }

    public void play()
    {
        // Random.value can return 1, so the index is clamped.
        int i = randomOrder ? Mathf.Min((int)(UnityEngine.Random.value * clips.Length), clips.Length - 1) : nextClip;
        play(i);
    }

    public void play(int i)
    {
        nextClip = (i + 1) % clips.Length;
        audSource.clip = clips[i];
        audSource.Play();
    }

    public void stop()
    {
        audSource.Stop();
    }

    public void pause()
    {
        audSource.Pause();
    }

    public void resume()
    {
        audSource.UnPause();
    }
}
