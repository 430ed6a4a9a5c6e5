// Stand-in for the Unity engine (UnityEngine), which can't be had here: audio sources keep time
// on AudioSettings.dspTime and report whether their clip is playing; there is no sound.
namespace UnityEngine;

public static class AudioSettings
{
    public static double dspTime => Time.time;
}

public class AudioClip : Object
{
    int _samples;
    int _frequency;

    public float length => _samples / (float)_frequency;

    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
    {
        return new AudioClip { name = name, _samples = lengthSamples, _frequency = frequency };
    }
}

public class AudioListener : Behaviour
{
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public float pitch = 1;
    public bool loop;
    public Audio.AudioMixerGroup outputAudioMixerGroup;

    bool _playing;
    double _startTime;

    /// <summary>
    /// From Play or the scheduled time until the clip ends, or until Stop for a loop.
    /// </summary>
    public bool isPlaying => _playing && (loop || AudioSettings.dspTime < _startTime + clip.length / pitch);

    public void Play() => PlayScheduled(AudioSettings.dspTime);

    public void PlayScheduled(double time)
    {
        _playing = true;
        _startTime = time;
    }

    public void Stop() => _playing = false;
}
