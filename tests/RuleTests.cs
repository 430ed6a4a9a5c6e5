/*
 * Tests single rules directly on a game started through Play: tile movability, beam paths, the
 * stick-to-push mapping, the score limit, and refusing an audio effect with no clips.
 */
using System;
using UnityEngine;
using Xunit;

public class RuleTests
{
    [Fact]
    public void TilesMoveOnlyWhenUnlockedUngrabbedAndIntoAFreeCell()
    {
        Play.StartGame(0, 1);
        var map = Play.Map;
        Func<int, int, int> id = (x, y) => Play.Tile(x, y).Id;

        Assert.True(map.IsTileMovable(id(3, 5), 0, MoveType.PushLeft));
        Assert.False(map.IsTileMovable(id(0, 4), 0, MoveType.RotateClockwise));
        // Once tile (0, 4) is unlocked it still cannot be pushed left or right, although the push
        // left would go off the map's edge.
        Play.Tile(0, 4).IsLocked = false;
        Assert.False(map.IsTileMovable(id(0, 4), 0, MoveType.PushLeft));
        Assert.False(map.IsTileMovable(id(0, 4), 0, MoveType.PushRight));
        Play.Tile(0, 7).IsLocked = false;
        // Tile (0, 7) would be pushed into (1, 7), where player 0 stands; killing that player
        // frees the cell.
        Assert.False(map.IsTileMovable(id(0, 7), 0, MoveType.PushRight));
        Play.Game.KillPlayer(0);
        Assert.True(map.IsTileMovable(id(0, 7), 0, MoveType.PushRight));

        // While player 1 is moving tile (3, 5), player 0 may not move it; StopMovingTile lifts the
        // hold.
        map.StartMovingTile(id(3, 5), 1, MoveType.RotateClockwise);
        Assert.False(map.IsTileMovable(id(3, 5), 0, MoveType.RotateClockwise));
        map.StopMovingTile(id(3, 5));
        Assert.True(map.IsTileMovable(id(3, 5), 0, MoveType.RotateClockwise));
    }

    [Fact]
    public void BeamsStopAtTheFirstTileLivingPlayerOrEdge()
    {
        Play.StartGame(0, 1);
        var map = Play.Map;
        var path = new Vector3[Laser.MaxPoints];

        var hit = map.GetLaserPath(Play.Tile(4, 4).Id, path);
        // Length counts the cells from the laser itself: (4, 4), (5, 4) and (6, 4) give 3, and the
        // last point is at (6, 4).
        Assert.Equal((LaserHitType.None, 3), (hit.Type, hit.Length));
        Assert.Equal(new Vector3(6, 4, 0), path[2]);
        map.StartMovingTile(Play.Tile(6, 4).Id, 1, MoveType.PushDown);
        hit = map.GetLaserPath(Play.Tile(4, 4).Id, path);
        // With (6, 4) pushed away, the beam runs (4, 4) to (9, 4), six cells, onto the goal whose
        // PlayerNumber is 1.
        Assert.Equal((LaserHitType.Goal, 6, 1), (hit.Type, hit.Length, hit.HitPlayerNumber));

        var player = Play.Game.Players[1];
        player.transform.position = new Vector3(3, 2, 0);
        // OnRespawn makes player 1 count as living at (3, 2), so the beam from (5, 2) stops there
        // after three cells.
        player.OnRespawn();
        hit = map.GetLaserPath(Play.Tile(5, 2).Id, path);
        Assert.Equal((LaserHitType.Player, 3, 1), (hit.Type, hit.Length, hit.HitPlayerNumber));
        Play.Game.KillPlayer(1);
        map.Map.ClearTile(new Coordinate(0, 2));
        hit = map.GetLaserPath(Play.Tile(5, 2).Id, path);
        // With player 1 dead and (0, 2) cleared, the beam covers (5, 2) through (0, 2), six cells,
        // and ends at the edge with no hit.
        Assert.Equal((LaserHitType.None, 6), (hit.Type, hit.Length));
    }

    [Theory]
    [InlineData(0.9f, 0.3f, MoveType.PushRight)]
    [InlineData(-0.6f, 0.2f, MoveType.PushLeft)]
    [InlineData(0.2f, 0.7f, MoveType.PushUp)]
    [InlineData(0.1f, -0.8f, MoveType.PushDown)]
    [InlineData(0f, 0f, MoveType.None)]
    public void SticksPushAlongTheirLargerAxis(float x, float y, MoveType expected)
    {
        // The axis with the larger magnitude chooses the push, and its sign chooses the direction;
        // a centred stick gives None.
        Assert.Equal(expected, MoveTypeExtension.Vector2ToPushMoveType(new Vector2(x, y)));
    }

    [Fact]
    public void TheGameEndsOnlyWhenAScorePassesTheMaximum()
    {
        Play.StartGame(0, 1);
        var game = Play.Game;
        game.IncreaseScore(0, game.MaximumScore);
        Assert.True(game.GetPlayerAlive(1));
        // A score exactly at MaximumScore does not end the game; the extra 0.01 does, and the
        // losing player is then dead.
        game.IncreaseScore(0, 0.01f);
        Assert.False(game.GetPlayerAlive(1));
    }

    [Fact]
    public void AnEffectWithNoClipsIsRefused()
    {
        Play.StartGame(0, 1);
        var effect = new AudioPlayer.AudioEffect { Clips = new AudioClip[0] };
        Assert.Throws<InvalidOperationException>(() => AudioPlayer.Instance.Play(effect, Vector3.zero));
    }
}
