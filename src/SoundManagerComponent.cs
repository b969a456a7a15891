/*
 * Owns the scene's audio. Awake adds two AudioSources to its own object, a looping one for music
 * and one for one-shot sounds, and loads their volumes from PlayerPrefs. Clips are loaded by name
 * from Resources/Sounds on each play, and a missing clip is skipped without error. Volume changes
 * are saved as invariant-culture strings and applied at once.
 */
using System.Collections;
using System.Globalization;
using LanrarixGames.Util;
using UnityEngine;

// The scene's audio: one source for sounds, one for music; volumes kept in PlayerPrefs.
public class SoundManagerComponent : SingletonMonoBehaviour<SoundManagerComponent>
{
    private AudioSource _sound;
    private AudioSource _music;

    /// <summary>
    /// These read the sources, so they work only after Awake has created them.
    /// </summary>
    public float SoundVolume => _sound.volume;
    public float MusicVolume => _music.volume;

    protected override void Awake()
    {
        base.Awake();
        _sound = gameObject.AddComponent<AudioSource>();
        _music = gameObject.AddComponent<AudioSource>();
        _music.loop = true;
        _sound.volume = LoadVolume("SoundVolume");
        _music.volume = LoadVolume("MusicVolume");
    }

    #region Volume
    public void ChangeSoundVolume(float volume)
    {
        _sound.volume = SaveVolume("SoundVolume", volume);
    }

    public void ChangeMusicVolume(float volume)
    {
        _music.volume = SaveVolume("MusicVolume", volume);
    }

    private static float LoadVolume(string key)
    {
        // A missing key yields the default "1", and an unparsable value also falls back to 1,
        // which is full volume.
        return float.TryParse(PlayerPrefs.GetString(key, "1"), NumberStyles.Float, CultureInfo.InvariantCulture, out var volume) ? volume : 1f;
    }

    private static float SaveVolume(string key, float volume)
    {
        // InvariantCulture writes 0.5 as "0.5" rather than "0,5", so LoadVolume parses it under
        // any system culture.
        PlayerPrefs.SetString(key, volume.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.Save();
        return volume;
    }
    #endregion

    #region Play
    public void PlaySound(string name)
    {
        var clip = Resources.Load<AudioClip>("Sounds/" + name);
        // PlayOneShot lets sounds overlap on one source without touching its clip.
        if (clip != null)
            _sound.PlayOneShot(clip);
    }

    public void PlaySoundWithDelay(string name, float delay, bool stopMusic)
    {
        StartCoroutine(PlayDelayed(name, delay, stopMusic));
    }

    private IEnumerator PlayDelayed(string name, float delay, bool stopMusic)
    {
        // With a delay of 0 or less nothing is yielded, so the whole coroutine runs inside the
        // StartCoroutine call.
        if (delay > 0f)
            yield return new WaitForSeconds(delay);
        if (stopMusic)
            StopMusic();
        PlaySound(name);
    }

    public void PlayMusic(string name)
    {
        _music.clip = Resources.Load<AudioClip>("Sounds/" + name);
        if (_music.clip != null)
            _music.Play();
    }

    public void StopMusic()
    {
        _music.Stop();
    }
    #endregion
}
