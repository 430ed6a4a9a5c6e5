/*
 * Builds each scene's objects in code and wires their public fields by hand. Register hands
 * EngineHost one builder per scene index, and EngineHost.LoadScene runs it. Build creates the
 * camera rig, audio player, music, game controller and map controller. Objects that get copied
 * later (audio source, player, laser audio, tiles, effects) are fully assembled first and then
 * passed to EngineHost.MakePrefab, which takes them out of the scene. Small helpers compose the
 * children, renderers and silent clips that these objects need.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Builds the title scene (0) and the game scene (1) from the game's classes, as the editor's
/// scenes and prefabs would. There is no art; clips are silent clips of a set length.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // The two scenes differ only in the titleScreen flag that is passed to GameController.
        EngineHost.RegisterScene(0, () => Build(true));
        EngineHost.RegisterScene(1, () => Build(false));
    }

    static void Build(bool titleScreen)
    {
        // The camera is a child of Shake, so whatever moves shakeTransform carries the camera with
        // it while the rig's own position stays put.
        var rig = new GameObject("Camera rig");
        var shake = Child(rig, "Shake");
        var camera = Child(shake, "Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();
        // Cells sit at integer x and y with z 0, so a z of -10 puts the camera in front of the
        // board plane.
        rig.transform.position = new Vector3(5, 4, -10);
        rig.AddComponent<CameraController>().shakeTransform = shake.transform;

        var audioSource = new GameObject("Audio source").AddComponent<AudioSource>();
        // MakePrefab comes after AddComponent so that the template carries the AudioSource that
        // AudioPlayer copies.
        EngineHost.MakePrefab(audioSource.gameObject);
        new GameObject("Audio player").AddComponent<AudioPlayer>().AudioSourcePrefab = audioSource;

        var music = new GameObject("Music").AddComponent<Music>();
        // The numbers are clip lengths in seconds: an 8-second intro, then a 32-second loop.
        music.IntroSource = Source(music.gameObject, "Intro", 8);
        music.LoopSource = Source(music.gameObject, "Loop", 32);
        music.LoopSource.loop = true;

        var game = new GameObject("Game controller").AddComponent<GameController>();
        game.titleScreen = titleScreen;
        game.PlayerCount = 4;
        // Team numbers index this array. Program finds the overlay's team by looking up a colour
        // here, so the four colours must stay distinct.
        game.teamColors = new[] { new Color(1, 0, 0), new Color(0, 0, 1), new Color(0, 1, 0), new Color(1, 1, 0) };
        var player = Model(new GameObject("Player")).AddComponent<Player>();
        // MakePrefab walks the children that exist when it is called, so the Model child must be
        // added first; a child added later would stay in the scene.
        EngineHost.MakePrefab(player.gameObject);
        game.PlayerPrefab = player;
        var laserAudio = new GameObject("Laser audio").AddComponent<SfxLoop>();
        laserAudio.On = Source(laserAudio.gameObject, "On", 1);
        laserAudio.Loop = Source(laserAudio.gameObject, "Loop", 2);
        laserAudio.Loop.loop = true;
        laserAudio.Off = Source(laserAudio.gameObject, "Off", 1);
        EngineHost.MakePrefab(laserAudio.gameObject);
        game.LaserAudioPrefab = laserAudio;
        game.GameOverText = new GameObject("Game over text").AddComponent<TextMesh>();
        game.Overlay = new GameObject("Overlay");
        // Both start inactive; while the overlay is inactive, Program reports "no overlay".
        game.Overlay.SetActive(false);
        game.GameOverText.gameObject.SetActive(false);
        game.PlayerDeathScreenShake = new CameraController.ShakeConfig { violence = 1, duration = 0.5f };
        game.ScoreScreenShake = new CameraController.ShakeConfig { violence = 0.1f, duration = 0.1f };
        game.RespawnParticleEffectPrefab = Effect("Respawn effect");
        game.DeathParticleEffectPrefab = Effect("Death effect");
        game.GameOverSnapshot = new AudioMixerSnapshot { name = "Game over" };
        game.GameSnapshot = new AudioMixerSnapshot { name = "Game" };
        game.TitleSnapshot = new AudioMixerSnapshot { name = "Title" };
        game.GameOverEffect = Sound(3);
        game.RespawnEffect = Sound(1);

        var map = new GameObject("Map").AddComponent<MapController>();
        // The level is reread from Level.txt beside the executable each time a scene is built.
        map.Level = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Level.txt")));
        map.BlockPrefab = Tile("Block");
        var laser = Tile("Laser");
        var beam = laser.gameObject.AddComponent<LineRenderer>();
        beam.material.SetColor("_BeamColor", Color.white);
        beam.widthMultiplier = 0.2f;
        // Glow is added before MakePrefab below, so its Glow and Quad children become part of the
        // prefab too.
        Glow(laser.gameObject);
        var laserComponent = laser.gameObject.AddComponent<Laser>();
        laserComponent.BurnAudioSource = Source(laser.gameObject, "Burn", 1);
        laserComponent.BurnAudioSource.loop = true;
        laserComponent.OrbHitAudioSource = Source(laser.gameObject, "Orb hit", 1);
        laserComponent.OrbHitAudioSource.loop = true;
        map.LaserPrefab = laser;
        map.GoalPrefab = Tile("Goal");
        Glow(map.GoalPrefab.gameObject);
        // The flash rises from 0 to 1 at half time and falls back to 0 at time 1.
        map.GoalPrefab.gameObject.AddComponent<Goal>().flashCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        // These calls come after every component and child is in place, for the same reason as the
        // player prefab above.
        EngineHost.MakePrefab(map.BlockPrefab.gameObject);
        EngineHost.MakePrefab(laser.gameObject);
        EngineHost.MakePrefab(map.GoalPrefab.gameObject);
        var floor = new GameObject("Floor");
        map.Floor = floor.AddComponent<Floor>();
        // Floor gets a Renderer on its own object; MapController later sizes and centres it on the
        // grid.
        map.Floor.Renderer = floor.AddComponent<Renderer>();
        map.MoveAudio = Sound(0.4f);
        map.TurnAudio = Sound(0.4f);
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    /// <summary>
    /// Gives the object a model child with a renderer, and returns the object.
    /// </summary>
    static GameObject Model(GameObject obj)
    {
        Child(obj, "Model").AddComponent<Renderer>();
        return obj;
    }

    static Block Tile(string name)
    {
        var block = Model(new GameObject(name)).AddComponent<Block>();
        // Tile runs before any other renderer is added to the object, so this finds the Model
        // child's renderer, not the laser's LineRenderer.
        block.blockModel = block.transform.GetComponentInChildren<Renderer>().transform;
        block.teamColorRenderers = new[] { block.blockModel.GetComponent<Renderer>() };
        // The move curve is linear: progress 0 at time 0 and 1 at time 1.
        block.moveCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        return block;
    }

    static void Glow(GameObject parent)
    {
        var glow = Child(parent, "Glow");
        // The Glow component gets the transform of its own Quad child.
        glow.AddComponent<Glow>().glowQuad = Child(glow, "Quad").transform;
    }

    static OneOffParticleEffect Effect(string name)
    {
        var effect = Model(new GameObject(name)).AddComponent<OneOffParticleEffect>();
        effect.Duration = 1;
        EngineHost.MakePrefab(effect.gameObject);
        return effect;
    }

    static AudioSource Source(GameObject parent, string name, float seconds)
    {
        var source = Child(parent, name).AddComponent<AudioSource>();
        source.clip = Clip(name, seconds);
        return source;
    }

    static AudioClip Clip(string name, float seconds)
    {
        // This creates a mono, non-streamed clip at 44100 samples per second; for example, 8
        // seconds gives 352800 samples.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    static AudioPlayer.AudioEffect Sound(float seconds)
    {
        // Each sound effect holds exactly one silent clip of the given length.
        return new AudioPlayer.AudioEffect { Clips = new[] { Clip("Effect", seconds) } };
    }
}
