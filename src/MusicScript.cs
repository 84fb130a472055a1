using UnityEngine;

public class MusicScript : MonoBehaviour
{
    public static MusicScript instance;

    // Menu is -1 and each episode follows in order, so an episode index casts to its theme.
    public enum Theme
    {
        Menu = -1,
        Episode1,
        Episode2,
    }

    // One clip per theme, in the order of Theme.
    public AudioClip[] themeClips;

    AudioSource audioSource;

    void Awake()
    {
        instance = this;
        audioSource = GetComponent<AudioSource>();
    }

    public void ChangeTheme(Theme theme)
    {
        AudioClip clip = themeClips[(int)theme + 1];
        // The music goes on undisturbed when this theme is already playing.
        if (audioSource.clip == clip && audioSource.isPlaying)
        {
            return;
        }
        audioSource.clip = clip;
        audioSource.Play();
    }
}
