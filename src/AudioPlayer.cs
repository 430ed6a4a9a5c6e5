using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioPlayer : MonoBehaviour
{
    /// <summary>
    /// Global audio manager used to play sound effects
    /// </summary>
	public static AudioPlayer Instance { get; private set; }

    /// <summary>
    /// We want to pre-populate the pool so that no instances have to be instantiated when they're required, to prevent
    /// hitching while playing the game
    /// </summary>
	private const int InitialPoolSize = 20;


    /// <summary>
    /// The prefab to use to play sound effects.
    /// </summary>
	public AudioSource AudioSourcePrefab;

    /// <summary>
    /// Having multiple instances of the same sound effect allows for them to play concurrently. Without this,
    /// playing an effect while it's already playing would create stuttering.
    /// </summary>
    private Stack<AudioSource> _pool = new Stack<AudioSource>(InitialPoolSize);

    [Serializable]
    public class AudioEffect
    {
        public AudioClip[] Clips;
        public AudioMixerGroup MixerGroup;
        public float MinPitch = 1.0f;
        public float MaxPitch = 1.0f;
        public float Delay;
    }


    /// <summary>
    /// Set up singleton and fill pool with instances.
    /// </summary>
    private void Awake()
	{
		// A second AudioPlayer in the scene throws instead of replacing the first, so only one may
		// exist at a time.
		if (Instance != null)
		{
			throw new InvalidOperationException("AudioPlayer already exists");
		}
		Instance = this;

        // Filling the pool here means the first 20 concurrent effects need no Instantiate; beyond
        // that, GetInstance creates extras, and Repool keeps them for later.
        for (int i = 0; i < InitialPoolSize; ++i)
        {
            Repool(CreateInstance());
        }
	}

    /// <summary>
    /// Play audio effect on a moving Transform
    /// </summary>
    public Transform Play(AudioEffect effect, Transform parent)
    {
        var t = Play(effect, parent.position);
        // Parenting after Play means the source starts at the parent's current position and then
        // follows it. Repool detaches it again, so it does not stay a child of an object that may
        // be destroyed.
        t.parent = parent;

        return t;
    }

    /// <summary>
    /// Play audio effect at a static position
    /// </summary>
    public Transform Play(AudioEffect effect, Vector3 position)
	{
	    // Sample needs at least one clip, so an empty effect fails loudly here before anything is
	    // taken from the pool.
	    if (effect.Clips.Length == 0)
	    {
	        throw new InvalidOperationException("Clips.Length == 0");
	    }

	    // Get an audio source instance from the pool.
	    var instance = GetInstance();

	    // Position it at the provided position.
	    instance.transform.position = position;

        // Set audio clip.
	    instance.clip = effect.Clips.Sample();

        // Set output mixer.
        instance.outputAudioMixerGroup = effect.MixerGroup;

	    // Set pitch.
	    instance.pitch = UnityEngine.Random.Range(effect.MinPitch, effect.MaxPitch);

        // Enable the object.
        instance.enabled = true;

        // Start coroutine to play and repool sound.
        StartCoroutine(PlayAndRepoolCoroutine(instance, effect.Delay));

        return instance.transform;
    }

    /// <summary>
    /// After a short initial delay, play an audio source instance, wait for it to finish and put it back into the pool
    /// </summary>
    IEnumerator PlayAndRepoolCoroutine(AudioSource instance, float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        instance.Play();
        // Waiting the clip length counts from when playback starts, so any delay is added on top;
        // the clip plays in real time and lasts its length divided by the pitch.
        yield return new WaitForSecondsRealtime(instance.clip.length / instance.pitch);
        Repool(instance);
    }

    AudioSource GetInstance()
    {
        // An empty pool grows by instantiating rather than refusing to play, so sounds are never
        // dropped for lack of sources.
        return _pool.Count == 0 ? CreateInstance() : _pool.Pop();
    }

    AudioSource CreateInstance()
    {
        return Instantiate(AudioSourcePrefab, Vector3.zero, Quaternion.identity, transform);
    }

    /// <summary>
    /// Mark an AudioSource instance as inactive and add it back to the pool 
    /// </summary>
    void Repool(AudioSource instance)
    {
        // Disabling is how an idle pooled source is marked; Play re-enables it before use.
        instance.enabled = false;
        // Detaching keeps the pooled source out of the hierarchy of whatever transform it
        // followed.
        instance.transform.parent = null;
        _pool.Push(instance);
    }
}
