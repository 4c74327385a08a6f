/*
 * Routes game audio requests to SoundBank objects keyed by ClipType and gates them on per-player
 * sound and music flags. Awake builds the dictionary and sets the static instance. init then
 * copies the flags from a PlayerVals object and keeps it for later writes, so setSound works only
 * after init has run. Typed play helpers cast their enum to a clip index and pass it to playClip,
 * which does nothing while sound is off; music calls go to the MUSIC bank and are skipped while
 * music is off.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class SoundEngine : MonoBehaviour
{
    public SoundBank[] soundBanks;

    public AudioClip petsMusicDef;

    protected Dictionary<ClipType, SoundBank> soundBanksDict;
    /// <summary>
    /// Set in Awake; getInstance returns whichever SoundEngine woke last.
    /// </summary>
    protected static SoundEngine instance;
    protected PlayerVals pstats;
    protected bool playingSound = true;
    protected bool playingMusic = true;

    void Awake()
    {
        instance = this;
        soundBanksDict = new Dictionary<ClipType, SoundBank>();
        // Each bank is initialised before it is registered. A second bank with the same type makes
        // Add throw, and any ClipType without a bank makes the later lookups throw
        // KeyNotFoundException.
        for(int i = 0; i < soundBanks.Length; i++)
        {
            soundBanks[i].init();
            soundBanksDict.Add(soundBanks[i].type, soundBanks[i]);
        }
    }

    public  void init(PlayerVals stats)
    {
        // Swaps the first clip of the first configured bank for petsMusicDef before the flags are
        // read.
        if(stats.petsEmpire)
        {
            soundBanks[0].clips[0] = petsMusicDef;
        }
        pstats = stats;
        playingSound = stats.getSound();
        playingMusic = stats.getMusic();
    }

    public bool isPlayingMusic()
    {
        return playingMusic;
    }

    public bool hasMusicPlaying()
    {
        return soundBanksDict[ClipType.MUSIC].isPlaying();
    }

    public bool isPlayingSound()
    {
        return playingSound;
    }

    public void setMusic(bool flag)
    {
        playingMusic = flag;

        // Turning music on restarts the MUSIC bank's AudioSource with whatever clip it already
        // holds; either way the new flag is written to the player values.
        if (!playingMusic)
        {
            stopMusic();
        }
        else
        {
            soundBanksDict[ClipType.MUSIC].audSource.Play();
        }
        GameEngine.instance.playerVals.setMusic(playingMusic);
    }

    public bool getMusic()
    {
        return playingMusic;
    }

    public bool getSound()
    {
        return playingSound;
    }

    public void setSound(bool flag)
    {
        playingSound = flag;
        pstats.setSound(playingSound);
    }

    public static SoundEngine getInstance()
    {
        return instance;
    }

    public void playMusic(MusicType type)
    {
        if(playingMusic)
        {
            // Pitch is reset to 1 on every start, so an earlier setPitch on the music bank does
            // not carry into the new track.
            soundBanksDict[ClipType.MUSIC].setPitch(1f);
            soundBanksDict[ClipType.MUSIC].play((int)type);
        }
        
    }

    public bool isMusicStopped()
    {
        return !soundBanksDict[ClipType.MUSIC].audSource.isPlaying;
    }

    public void stopMusic()
    {
        soundBanksDict[ClipType.MUSIC].stop();
    }

    public SoundBank getBank(ClipType type)
    {
        return soundBanksDict[type];
    }

    public bool shouldPlaySound()
    {
        return playingSound;
    }

    public void pauseMusic()
    {
        soundBanksDict[ClipType.MUSIC].pause();
    }

    public void resumeMusic()
    {
        if(playingMusic)
        {
            soundBanksDict[ClipType.MUSIC].resume();
        }
    }

    public void playClip(ClipType type, int ind = -1)
    {
        if (playingSound)
        {
            // -1 selects the bank's parameterless play; any other value is passed on as a clip
            // index.
            if(ind == -1)
            {
                soundBanksDict[type].play();
            }
            else
            {
                soundBanksDict[type].play(ind);
            }
        }   
    }

    public void playUIClip(UIClipType clip)
    {
        if (playingSound)
        {
            playClip(ClipType.UI_EFFECT, (int)clip);
        }
    }

    public void playUIExternal(UIExternal clip)
    {
        if (playingSound)
        {
            playClip(ClipType.UI_EXTERNAL, (int)clip);
        }
    }

    public void playEffectClip(GameplayEffect gf)
    {
        playClip(ClipType.GAMEPLAY_EFFECT, (int)gf);
    }

    public void playEnvClip(EnvironmentEffect gf)
    {
        playClip(ClipType.ENVIRONMENT, (int)gf);
    }

    public void playSpecialClip(GameplaySpecialEffect gf)
    {
        playClip(ClipType.SPECIAL_GAMEPLAY, (int)gf);
    }

    public void stopClip(ClipType type)
    {
        soundBanksDict[type].stop();
    }
}
