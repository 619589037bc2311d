/*
 * Plays music and sound effects using one music source and a pool of effect sources that grows on
 * demand. Awake reads the music and sound switches from PlayerPrefs (both default on), shuffles
 * the main-game playlist and starts the menu music. Effects go through GetSound and
 * GetFreeAudioSource. Music goes through PlayMusic, which cross-fades with DOTween, or through the
 * PlayRepeatMainGameMusic coroutine, which rotates the shuffled playlist until PlayBackgroundMusic
 * stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SoundManager : Singleton<SoundManager>
{
    [Header("Audio Source")]
    public List<AudioSource> listAudioSource = new List<AudioSource>();
    public AudioSource backgroudMusicAudioSource;
    public AudioSource effectAudioSource;

    [Header("Audio Clip")]
    public AudioClip menuBgm;
    public AudioClip inGameBgm;
    public AudioClip endGameBgm;
    public AudioClip matchNormal;
    public AudioClip matchNew;
    public AudioClip tap;
    public AudioClip slide;
    public AudioClip max;
    public AudioClip heart;
    public AudioClip iceBreak;
    public AudioClip painterShoot;
    public AudioClip unicornShoot;
    public AudioClip zeroFly;
    public AudioClip earnCoin;
    public AudioClip spin;
    public AudioClip spin_win;
    public AudioClip spin_lose;

    public AudioClip[] randomMatchSound;

    private const string MUSIC_KEY = "MUSIC";
    private const string SOUND_KEY = "SOUND";

    private bool isMusicEnable;

    /// <summary>
    /// These setters only change the in-memory flags; the stored values are read once in Awake.
    /// </summary>
    public bool MusicEnable
    {
        get;
        set;
    }
    public bool SoundEnable
    {
        get;
        set;
    }

    public List<AudioClip> randomMainGameBgm;
    private int mainGameAudioIndex;
    public AudioClip[] randomUnicornSound;
    private int unicornSoundIndex;
    public AudioClip[] randomZeroSound;
    private int zeroSoundIndex;
    protected override void Awake()
    {
        base.Awake();
        // Missing keys default to 1, so sound and music start enabled.
        MusicEnable = PlayerPrefs.GetInt(MUSIC_KEY, 1) == 1;
        SoundEnable = PlayerPrefs.GetInt(SOUND_KEY, 1) == 1;
        // Shuffled on every Awake, so the playlist order can differ between launches.
        GameUtils.Shuffle(randomMainGameBgm);
        PlayBackgroundMusic(SoundType.MenuBgm);
    }

    public AudioSource GetFreeAudioSource()
    {
        // Search order: the dedicated effect source, then the first idle pooled source, then a
        // newly added one. The pool only grows, reaching the largest number of sounds ever playing
        // at once.
        if (!effectAudioSource.isPlaying)
        {
            return effectAudioSource;
        }

        for (int i = 0; i < listAudioSource.Count; i++)
        {
            if (!listAudioSource[i].isPlaying)
            {
                return listAudioSource[i];
            }
        }

        AudioSource newSource = gameObject.AddComponent<AudioSource>();
        listAudioSource.Add(newSource);
        return newSource;
    }

    public AudioClip GetSound(SoundType type)
    {
        switch (type)
        {
            case SoundType.MenuBgm:
                return menuBgm;
            case SoundType.InGameBgm:
                return inGameBgm;
            case SoundType.MatchNormal:
                return matchNormal;
            case SoundType.MatchNew:
                return matchNew;
            case SoundType.EndGameBgm:
                return endGameBgm;
            case SoundType.Tap:
                return tap;
            case SoundType.Slide:
                return slide;
            case SoundType.Max:
                return max;
            case SoundType.Heart:
                return heart;

            case SoundType.IceBreak:
                return iceBreak;

            case SoundType.PainterShoot:
                return painterShoot;

            case SoundType.UnicornShoot:
                return unicornShoot;

            case SoundType.ZeroFly:
                return zeroFly;

            case SoundType.EarnCoin:
                return earnCoin;
            case SoundType.Spin:
                return spin;
            case SoundType.Spin_Win:
                return spin_win;
            case SoundType.Spin_Lose:
                return spin_lose;
        }

        return null;
    }

    public void PlaySound(AudioClip audio)
    {
        if (!SoundEnable)
            return;

        // A null clip, such as one for a SoundType with no assigned clip, plays nothing.
        if (audio != null)
        {
            AudioSource freeSource = GetFreeAudioSource();
            freeSource.clip = audio;
            freeSource.Play();
        }
    }

    public void PlaySound(SoundType type)
    {
        if (!SoundEnable)
            return;
        AudioClip audio = GetSound(type);

        PlaySound(audio);
    }

    public void PlayRandomMatchSound()
    {
        // Random.Range with ints excludes the upper bound, so every index is valid; the array must
        // not be empty.
        int index = Random.Range(0, randomMatchSound.Length);
        PlaySound(randomMatchSound[index]);
    }

    public void PlayMusic(SoundType type)
    {
        if (!MusicEnable)
            return;

        var audio = GetSound(type);
        if (audio != null)
        {
            // Replacing a clip fades out over 1 second, swaps the clip and fades back in over 1
            // second. With no clip yet, it starts at once at the current volume.
            if (backgroudMusicAudioSource.clip != null)
            {
                backgroudMusicAudioSource.DOFade(0, 1f).OnComplete(() =>
                {
                    backgroudMusicAudioSource.clip = audio;
                    backgroudMusicAudioSource.Play();
                    backgroudMusicAudioSource.DOFade(1, 1f);
                });
            }
            else
            {
                backgroudMusicAudioSource.clip = audio;
                backgroudMusicAudioSource.Play();
            }
        }
    }

    private Coroutine mainGameMusicCoro;
    public void PlayBackgroundMusic(SoundType type)
    {
        // Stops the playlist rotation first so it does not replace this music later.
        if (mainGameMusicCoro != null)
            StopCoroutine(mainGameMusicCoro);

        PlayMusic(type);
    }

    public void PlayMainGameMusic()
    {
        if (!MusicEnable)
            return;
        if (mainGameMusicCoro != null)
            StopCoroutine(mainGameMusicCoro);
        // Restarting replaces any running rotation, so only one rotation runs at a time.
        mainGameMusicCoro = StartCoroutine(PlayRepeatMainGameMusic());
    }

    private IEnumerator PlayRepeatMainGameMusic()
    {
        var timeDelay = new WaitForSeconds(30f);
        bool readyForReset = false;
        // Waits, one frame at a time, for the 0.5-second fade-out before switching tracks.
        backgroudMusicAudioSource.DOFade(0, 0.5f).OnComplete(() =>
        {
            readyForReset = true;
        });

        while (!readyForReset)
        {
            yield return null;
        }

        // The index is advanced before use, so the first track is slot 1; with 3 tracks the order
        // is 1, 2, 0, 1, and so on.
        mainGameAudioIndex++;

        if (mainGameAudioIndex >= randomMainGameBgm.Count)
        {
            mainGameAudioIndex = 0;
        }
        // Volume is forced to 0 so the fade-in starts from silence.
        backgroudMusicAudioSource.volume = 0;
        backgroudMusicAudioSource.clip = randomMainGameBgm[mainGameAudioIndex];
        backgroudMusicAudioSource.Play();
        backgroudMusicAudioSource.DOFade(1, 1f);
        var length = backgroudMusicAudioSource.clip.length;
        // Each track holds for at least 60 seconds: a 45-second clip waits 60, and a 90-second
        // clip waits 90.
        if (length < 60f)
        {
            length = 60f;
        }
        yield return new WaitForSeconds(length);
        backgroudMusicAudioSource.DOFade(0, 1f);
        // After the 1-second fade-out and a 30-second gap, the next call stops this coroutine and
        // starts a fresh one, unless music was disabled in the meantime.
        yield return timeDelay;
        PlayMainGameMusic();
    }

    public void TurnOffMusic()
    {
        // Mute keeps the clip playing silently, so unmuting resumes in place.
        backgroudMusicAudioSource.mute = true;
    }

    public void TurnOnMusic()
    {
        backgroudMusicAudioSource.mute = false;
        // Starts the rotation only if no music clip was ever assigned.
        if (backgroudMusicAudioSource.clip == null)
        {
            PlayMainGameMusic();
        }
    }


    /// <summary>
    /// Meant to be run with StartCoroutine. Every 10 seconds it restarts the given music if the
    /// source has stopped, and it never ends on its own.
    /// </summary>
    public IEnumerator PlayRepeat(SoundType type)
    {
        // ReferenceEquals checks for a true null reference, not Unity's destroyed-object equality.
        if (object.ReferenceEquals(backgroudMusicAudioSource, null))
        {
            yield break;
        }

        while (true)
        {
            if (!backgroudMusicAudioSource.isPlaying && backgroudMusicAudioSource != null)
            {
                PlayMusic(type);
            }
            yield return new WaitForSeconds(10f);
        }
    }

    public void PlayButtonSound()
    {
        PlaySound(SoundType.Tap);
    }

    public void StopAllSound()
    {
        // Stops every effect source and leaves the music source playing.
        for (int i = 0; i < listAudioSource.Count; i++)
        {
            listAudioSource[i].Stop();
        }
        effectAudioSource.Stop();
    }

    public void PlayRandomUnicornSound()
    {
        // Cycles through the clips in array order, wrapping to 0 after the last one; an empty
        // array throws.
        AudioClip audio = randomUnicornSound[unicornSoundIndex];

        PlaySound(audio);

        unicornSoundIndex++;
        if (unicornSoundIndex >= randomUnicornSound.Length)
        {
            unicornSoundIndex = 0;
        }
    }

    public void PlayRandomZeroSound()
    {
        // Uses the same round-robin as the unicorn clips, with its own index.
        AudioClip audio = randomZeroSound[zeroSoundIndex];

        PlaySound(audio);

        zeroSoundIndex++;
        if (zeroSoundIndex >= randomZeroSound.Length)
        {
            zeroSoundIndex = 0;
        }
    }
}
