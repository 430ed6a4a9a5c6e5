using UnityEngine;

/// <summary>
/// Plays an intro clip, followed seamlessly by a looping clip
/// </summary>
public class Music : MonoBehaviour
{
    public AudioSource IntroSource;
    public AudioSource LoopSource;

    void Start()
    {
        IntroSource.Play();
        // Scheduling on the DSP clock starts the loop exactly when the intro ends, with no gap
        // from frame timing.
        LoopSource.PlayScheduled(AudioSettings.dspTime + IntroSource.clip.length);
    }
}
