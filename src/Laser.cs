/*
 * Drives one laser block each physics step according to the State set by the game's beat
 * coroutine. While On, it gets the beam path from the map, draws it, and reacts to what the end
 * hits. A player takes damage; a goal scores for its team and tints and widens the beam; nothing
 * resets the look. WarmingUp shows only the glow, and Off shrinks everything and stops the audio.
 * Width and glow ease toward their targets.
 */
using UnityEngine;

public class Laser : MonoBehaviour
{
    [Tooltip("Health removed per second")]
    public float Damage = 0.8f;
    public float GrowSpeed = 1;
    public float GlowResizeSpeed = 2;

    public LaserState State;

    /// <summary>
    /// The path buffer given to GetLaserPath has this many slots; the line renderer shows only the
    /// first hit.Length of them.
    /// </summary>
    public const int MaxPoints = 30;
    Vector3[] _path = new Vector3[MaxPoints];

    public bool IsOn;

    public AudioSource BurnAudioSource;
    public AudioSource OrbHitAudioSource;

    private Block _block;
    private MapController _mapController;
    private LineRenderer _lineRenderer;
    private GameController _gameController;
    private Color _defaultColor;
    private float _width;
    private Glow _glow;

    void Awake()
    {
        _block = GetComponent<Block>();
        _mapController = FindObjectOfType<MapController>();
        _lineRenderer = GetComponent<LineRenderer>();
        _gameController = FindObjectOfType<GameController>();
        _gameController.RegisterLaser(this);

        // Reading material creates this renderer's own copy, so goal tinting affects only this
        // laser, and ResetColor restores this captured beam color.
        _defaultColor = _lineRenderer.material.GetColor("_BeamColor");

        _width = _lineRenderer.widthMultiplier;
        _glow = GetComponentInChildren<Glow>();
    }

    void FixedUpdate()
    {
        float targetWidth;
        float targetGlowSize = 0;

        if (State == LaserState.On)
        {
            var hit = _mapController.GetLaserPath(_block.id, _path);
            _lineRenderer.positionCount = hit.Length;
            _lineRenderer.SetPositions(_path);

            targetWidth = _width;
            SetSpeed(1.0f);
            targetGlowSize = 4;

            switch (hit.Type)
            {
                case LaserHitType.Player:
                    var player = _gameController.Players[hit.HitPlayerNumber];
                    player.LaserDamage(Damage * Time.fixedDeltaTime);
                    PlayAudio(BurnAudioSource, _path[hit.Length - 1]);
                    StopAudio(OrbHitAudioSource);
                    ResetColor();
                    break;

                case LaserHitType.Goal:
                    // Each step adds its own length, so a team's score counts seconds of beam
                    // contact with its goal.
                    _gameController.IncreaseScore(hit.HitPlayerNumber, Time.fixedDeltaTime);
                    SetColor(_gameController.teamColors[hit.HitPlayerNumber]);
                    targetWidth = _width * 2;
                    SetSpeed(2.0f);
                    PlayAudio(OrbHitAudioSource, _path[hit.Length - 1]);
                    StopAudio(BurnAudioSource);
                    break;

                case LaserHitType.None:
                    ResetColor();
                    StopAllAudio();
                    break;
            }
        }
        else if (State == LaserState.WarmingUp)
        {
            targetGlowSize = 4;
            targetWidth = 0;
        }
        else
        {
            StopAllAudio();
            targetWidth = 0;
            targetGlowSize = 0;
        }


        // Inside FixedUpdate, Time.deltaTime returns the fixed step. For example, GrowSpeed 1
        // takes a beam of inspector width 0.2 from 0 to full in 0.2 seconds.
        _lineRenderer.widthMultiplier = Mathf.MoveTowards(_lineRenderer.widthMultiplier, targetWidth, GrowSpeed * Time.deltaTime);
        _glow.Size = Mathf.MoveTowards(_glow.Size, targetGlowSize, GlowResizeSpeed * Time.deltaTime);
    }

    void PlayAudio(AudioSource source, Vector3 position)
    {
        source.transform.position = position;

        // Only moved while already playing, so steady contact does not restart the clip every
        // step.
        if(!source.isPlaying)
        {
            source.Play();
        }
    }

    void StopAudio(AudioSource source)
    {
        if(source.isPlaying)
        {
            source.Stop();
        }
    }

    void StopAllAudio()
    {
        StopAudio(BurnAudioSource);
        StopAudio(OrbHitAudioSource);
    }

    private void SetColor(Color color)
    {
        _lineRenderer.material.SetColor("_BeamColor", color);
    }

    private void SetSpeed(float speedMultiplier)
    {
        _lineRenderer.material.SetFloat("_SpeedMultiplier", speedMultiplier);
    }

    private void ResetColor()
    {
        SetColor(_defaultColor);
    }
}
