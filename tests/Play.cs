using Rewired;
using UnityEngine;
using Xunit;

// The engine stand-in and the controllers are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the example's scenes with controller input.
static class Play
{
    static Play()
    {
        Scenes.Register();
    }

    public static GameController Game => Object.FindObjectOfType<GameController>();

    public static MapController Map => Object.FindObjectOfType<MapController>();

    public static void Steps(int count)
    {
        for (var i = 0; i < count; ++i)
        {
            EngineHost.Step();
        }
    }

    // Returns the steps taken until the condition holds.
    public static int Until(System.Func<bool> condition, float seconds)
    {
        var steps = 0;
        for (; !condition(); ++steps)
        {
            Assert.True(steps * Time.fixedDeltaTime < seconds, "timed out");
            EngineHost.Step();
        }
        return steps;
    }

    public static void Press(int controller, string action)
    {
        ReInput.players.GetPlayer(controller).SetButton(action, true);
        EngineHost.Step();
        ReInput.players.GetPlayer(controller).SetButton(action, false);
    }

    public static void Hold(int controller, string axis, float value, int steps)
    {
        ReInput.players.GetPlayer(controller).SetAxis(axis, value);
        Steps(steps);
        ReInput.players.GetPlayer(controller).SetAxis(axis, 0);
    }

    // A cell takes 13 steps at the prefab's speed.
    public static void Walk(int controller, string axis, float value, int cells)
    {
        Hold(controller, axis, value, 13 * cells - 6);
        Steps(8);
    }

    public static void StartGame(params int[] controllers)
    {
        EngineHost.LoadScene(0);
        Steps(1);
        foreach (var controller in controllers)
        {
            Press(controller, "Join");
        }
        Press(controllers[0], "Start");
        Steps(1);
    }

    // Player 1 turns the laser at (5, 2) onto team 0's goal before any laser is on.
    public static void TurnLaserToGoal()
    {
        Walk(0, "Horizontal", 1, 1);
        Walk(0, "Vertical", -1, 5);
        Walk(0, "Horizontal", 1, 2);
        Press(0, "RotateClockwise");
    }

    public static Tile Tile(int x, int y) => Map.Map.GetTile(new Coordinate(x, y));

    public static Laser Laser(int x, int y) => Map.GetBlock(Tile(x, y).Id).GetComponent<Laser>();
}
