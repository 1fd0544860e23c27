using UnityEngine;

/// <summary>
/// Plays the game's sound effects through the AudioSource beside it.
/// </summary>
public class AudioCtrl : MonoBehaviour {
    public static AudioCtrl Instance { get; private set; }

    public AudioClip rewardStar;
    public AudioClip bestScore;

    AudioSource source;

    void Awake() {
        Instance = this;
        source = GetComponent<AudioSource>();
    }

    public void Play(AudioClip clip) {
        source.PlayOneShot(clip);
    }
}
