// Stand-in for the Unity engine (UnityEngine), which can't be had here: audio mixer snapshots
// and groups; there is no sound.
namespace UnityEngine.Audio;

public class AudioMixerGroup : Object
{
}

public class AudioMixerSnapshot : Object
{
    /// <summary>
    /// The snapshot that the mixer last transitioned to.
    /// </summary>
    public static AudioMixerSnapshot current { get; private set; }

    public void TransitionTo(float timeToReach) => current = this;
}
