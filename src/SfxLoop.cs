using UnityEngine;

/// <summary>
/// Loops a sound effect by layin consecutive clips of the same end-looping track.
/// Has methods for playing and stopping the sound seamlessly.
/// </summary>
public class SfxLoop : MonoBehaviour
{
    public AudioSource On;
    public AudioSource Loop;
    public AudioSource Off;

    bool _isPlaying;

    public void Play()
    {
        // The flag makes repeated Play or Stop calls no-ops, so Off plays only once per Play.
        if(!_isPlaying)
        {
            _isPlaying = true;
            On.Play();
            // The loop is scheduled on the DSP clock to start when the On clip ends.
            Loop.PlayScheduled(AudioSettings.dspTime + On.clip.length);
        }
    }

    public void Stop()
    {
        if(_isPlaying)
        {
            _isPlaying = false;
            On.Stop();
            Loop.Stop();
            Off.Play();
        }
    }
}
