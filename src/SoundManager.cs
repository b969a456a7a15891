// Plays the clips of Resources/Sounds by name through the scene's SoundManagerComponent;
// without one it plays nothing.
public static class SoundManager
{
    private static SoundManagerComponent Instance => SoundManagerComponent.Instance;

    public static void PlaySound(string name) => Instance?.PlaySound(name);

    // With stopMusic the music stops as the sound starts.
    public static void PlaySoundWithDelay(string name, float delay, bool stopMusic) => Instance?.PlaySoundWithDelay(name, delay, stopMusic);

    public static void PlayMusic(string name) => Instance?.PlayMusic(name);

    public static void StopMusic() => Instance?.StopMusic();

    public static float GetSoundVolume() => Instance != null ? Instance.SoundVolume : 1f;

    public static float GetMusicVolume() => Instance != null ? Instance.MusicVolume : 1f;
}
