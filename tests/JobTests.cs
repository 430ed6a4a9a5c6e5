using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class JobTests
{
    [Fact]
    public void JoinTakesTheFirstFreeSlotAndStartNeedsTwoPlayers()
    {
        EngineHost.LoadScene(0);
        Play.Steps(1);
        // Controller 2 joins first, so it gets slot 0 even though it is not controller 0.
        Play.Press(2, "Join");
        Play.Hold(2, "Horizontal", 1, 1);
        Assert.Equal(new Coordinate(2, 7), Play.Game.Players[0].GetCell());

        // Start with only one joined player leaves the scene index at 0.
        Play.Press(2, "Start");
        Assert.Equal(0, EngineHost.SceneIndex);
        Play.Press(0, "Join");
        Play.Press(0, "Start");
        // The host carries out a scene load only after the current step, so one more step is
        // needed before SceneIndex reads 1.
        Play.Steps(1);
        Assert.Equal(1, EngineHost.SceneIndex);
        Assert.Equal(2, Play.Game.PlayerCount);
    }

    [Fact]
    public void StartingAGameBuildsTheLevelAndSpawnsEachJoinedPlayer()
    {
        Play.StartGame(0, 1);
        var game = Play.Game;

        Assert.True(Play.Tile(0, 0).IsLocked);
        Assert.Equal(TileType.Laser, Play.Tile(4, 4).Type);
        Assert.Equal(1, Play.Tile(4, 4).RotationCount);
        Assert.Equal(1, Play.Tile(9, 4).PlayerNumber);
        // Cells map one to one onto world x and y with z at 0, so the block of tile (6, 4) stands
        // at (6, 4, 0).
        Assert.Equal(new Vector3(6, 4, 0), Play.Map.GetBlock(Play.Tile(6, 4).Id).transform.position);
        Assert.Equal(4, GameObject.FindGameObjectsWithTag("Respawn").Length);
        Assert.Equal(new Vector3(11, 9, 1), Play.Map.Floor.transform.localScale);

        // Only controllers 0 and 1 joined, filling slots 0 and 1 and leaving slot 2 empty.
        Assert.Null(game.Players[2]);
        Assert.Equal(new Vector3(9, 7, 0), game.Players[1].transform.position);
        Assert.Equal(game.teamColors[1], game.Players[1].GetComponentInChildren<Renderer>().material.GetColor("_Color"));
    }

    [Fact]
    public void PlayersWalkTurnAndPushTiles()
    {
        Play.StartGame(0, 1);
        var player = Play.Game.Players[1];
        Play.Walk(1, "Vertical", 1, 1);
        Assert.Equal(new Coordinate(9, 7), player.GetCell());
        // The walk up left player 1 at (9, 7). Walking down one, left three and down one then ends
        // at (6, 5), next to tile (6, 4).
        Play.Walk(1, "Vertical", -1, 1);
        Play.Walk(1, "Horizontal", -1, 3);
        Play.Walk(1, "Vertical", -1, 1);
        Assert.Equal(new Vector3(6, 5, 0), player.transform.position);

        var block = Play.Map.GetBlock(Play.Tile(6, 4).Id);
        // With equal bounds the pitch is pinned at 0.5, and the check after 25 steps depends on
        // that.
        Play.Map.TurnAudio.MinPitch = Play.Map.TurnAudio.MaxPitch = 0.5f;
        Play.Press(1, "RotateClockwise");
        Assert.Equal(1, Play.Tile(6, 4).RotationCount);
        Assert.Contains(block.GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip == Play.Map.TurnAudio.Clips[0]);

        Play.Steps(25);
        // At half pitch the turn sound lasts twice its clip's length.
        Assert.Contains(block.GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip == Play.Map.TurnAudio.Clips[0]);
        // One step of pushing down moves tile (6, 4) to (6, 3) in the map at once. The block then
        // slides there over the next 25 steps, while the player stays at (6, 5).
        Play.Hold(1, "Vertical", -1, 1);
        Assert.Same(block, Play.Map.GetBlock(Play.Tile(6, 3).Id));
        Assert.Contains(block.GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip == Play.Map.MoveAudio.Clips[0]);
        Play.Steps(25);
        Assert.Equal(new Vector3(6, 3, 0), block.transform.position);
        Assert.Equal(new Coordinate(6, 5), player.GetCell());
    }

    [Fact]
    public void LasersTakeTurnsWithAlternatingLoopSounds()
    {
        Play.StartGame(0, 1);
        var lasers = new[] { Play.Laser(4, 4), Play.Laser(5, 2) };
        var loops = Object.FindObjectOfType<AudioListener>().GetComponentsInChildren<SfxLoop>();
        int lastLaser = -1, lastLoop = -1;
        for (var turn = 0; turn < 5; ++turn)
        {
            // Whichever laser is warming up fires next: index 0 is the one at (4, 4), index 1 the
            // one at (5, 2).
            var laser = lasers[0].State == LaserState.WarmingUp ? 0 : 1;
            Play.Until(() => lasers[laser].State == LaserState.On, 10);
            // FindIndex gives -1 when no loop is playing, which the loop >= 0 check rejects.
            var loop = System.Array.FindIndex(loops, l => l.On.isPlaying);
            Assert.True(laser != lastLaser && loop != lastLoop && loop >= 0);
            (lastLaser, lastLoop) = (laser, loop);
            // Waiting for the other laser to warm up starts the next turn.
            Play.Until(() => lasers[1 - laser].State == LaserState.WarmingUp, 10);
        }
    }

    [Fact]
    public void APlayerInABeamDiesAndRespawns()
    {
        Play.StartGame(0, 1);
        var game = Play.Game;
        // Right one cell and down five take player 0 from its spawn at (1, 7) to (2, 2), in the
        // row that the laser at (5, 2) fires along.
        Play.Walk(0, "Horizontal", 1, 1);
        Play.Walk(0, "Vertical", -1, 5);
        Play.Until(() => Play.Laser(5, 2).State == LaserState.On, 20);

        // Until returns a step count, and multiplying by fixedDeltaTime turns it into seconds
        // spent in the beam.
        var burning = Play.Until(() => !game.GetPlayerAlive(0), 5) * Time.fixedDeltaTime;
        Assert.InRange(burning, 1.2f, 1.3f);
        Assert.NotNull(Object.FindObjectOfType<OneOffParticleEffect>());
        Play.Steps(120);
        Assert.False(game.GetPlayerAlive(0));
        Play.Steps(10);
        Assert.True(game.GetPlayerAlive(0));
        Assert.Equal(new Vector3(1, 7, 0), game.Players[0].transform.position);
        Play.Steps(50);
        Assert.Null(Object.FindObjectOfType<OneOffParticleEffect>());
    }

    [Fact]
    public void ABeamOnAGoalScoresUntilItsTeamWins()
    {
        Play.StartGame(0, 1);
        var game = Play.Game;
        Play.TurnLaserToGoal();
        Play.Until(() => AudioMixerSnapshot.current == game.GameOverSnapshot, 60);

        // A win progress above 1 means team 0's score has passed the maximum.
        Assert.True(game.GetPlayerWinProgress(0) > 1);
        Assert.False(game.GetPlayerAlive(1));
        Assert.All(new[] { Play.Laser(4, 4), Play.Laser(5, 2) }, l => Assert.Equal(LaserState.Off, l.State));
        // The overlay appears about two seconds after the game-over snapshot takes effect.
        var overlayAfter = Play.Until(() => game.Overlay.activeSelf, 3) * Time.fixedDeltaTime;
        Assert.InRange(overlayAfter, 1.9f, 2.1f);
        Assert.Equal(game.teamColors[0], game.GameOverText.color);
    }

    [Fact]
    public void StartRestartsAfterTheOverlayAndBackLeavesDuringPlay()
    {
        Play.StartGame(0, 1);
        // Start is held down during the Back press, and Back still returns to scene 0.
        Rewired.ReInput.players.GetPlayer(1).SetButton("Start", true);
        Play.Press(1, "Back");
        Rewired.ReInput.players.GetPlayer(1).SetButton("Start", false);
        Assert.Equal(0, EngineHost.SceneIndex);

        Play.StartGame(0, 1);
        var game = Play.Game;
        Play.TurnLaserToGoal();
        Play.Until(() => game.Overlay.activeSelf, 60);
        // Join pressed as soon as the overlay shows does not yet restart the game; only the press
        // after 50 more steps does.
        Play.Press(1, "Join");
        Play.Steps(1);
        // The comparison uses UnityEngine.Object's ==, which counts a destroyed GameController as
        // null even though the reference is still set.
        Assert.False(game == null);
        Play.Steps(50);
        Play.Press(1, "Join");
        Assert.True(game == null);
        Assert.Equal(1, EngineHost.SceneIndex);
    }
}
