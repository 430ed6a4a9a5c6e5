/*
 * Replays a timed input script against the game and prints snapshots of its state. The input lines
 * are sorted by time once. Each pass of the loop then applies every event due by the current step
 * to the Rewired player it names, runs one engine step, and every 50 steps prints the state found
 * through FindObjectOfType. The next index only moves forward, so each event is applied exactly
 * once.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: does the engine's part. Usage: Example &lt;input file&gt; &lt;seconds&gt; [scene].
/// Each input line is "&lt;seconds&gt; &lt;controller 0-3&gt; &lt;action&gt; &lt;value&gt;"; buttons take 1 (down) or
/// 0 (up), the axes Horizontal and Vertical -1 to 1. Once a simulated second it prints a status
/// line and the board.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // Lines without exactly four space-separated fields are dropped. Sorting by time lets the
        // loop consume events with one forward index, and OrderBy is stable, so events with equal
        // times keep their file order.
        var input = File.ReadAllLines(args[0])
            .Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            .Where(parts => parts.Length == 4)
            .OrderBy(parts => Number(parts[0]))
            .ToList();
        var seconds = Number(args[1]);

        Scenes.Register();
        // The optional third argument picks the scene; without it scene 0 loads, which Scenes
        // builds as the title screen.
        EngineHost.LoadScene(args.Length > 2 ? int.Parse(args[2]) : 0);
        var next = 0;
        while (Time.time <= seconds)
        {
            // The half-step margin absorbs float error in Time.time: with 0.02-second steps, an
            // event at 1.00 fails at step 49 (0.98 + 0.01) and is applied just before the step
            // that starts at StepCount 50.
            for (; next < input.Count && Number(input[next][0]) <= Time.time + Time.fixedDeltaTime / 2; ++next)
            {
                var controller = Rewired.ReInput.players.GetPlayer(int.Parse(input[next][1]));
                var action = input[next][2];
                if (action == "Horizontal" || action == "Vertical")
                {
                    controller.SetAxis(action, Number(input[next][3]));
                }
                else
                {
                    // Any positive value presses the button; zero or a negative value releases it.
                    controller.SetButton(action, Number(input[next][3]) > 0);
                }
            }
            EngineHost.Step();
            // Step has already incremented StepCount, so prints come after steps 50, 100 and so
            // on, when Time.time reads 1 s, 2 s.
            if (EngineHost.StepCount % 50 == 0)
            {
                Print();
            }
        }
    }

    static float Number(string text)
    {
        // The invariant culture makes "0.5" parse the same on every machine locale.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The status line, then the board in the level file's symbols, living players by number.
    /// </summary>
    static void Print()
    {
        // These are looked up on every print because a scene load replaces every object.
        var game = UnityEngine.Object.FindObjectOfType<GameController>();
        var mapController = UnityEngine.Object.FindObjectOfType<MapController>();
        var map = mapController.Map;
        var board = new char[map.Height, map.Width];
        var lasers = "";
        for (var row = 0; row < map.Height; ++row)
        {
            for (var x = 0; x < map.Width; ++x)
            {
                // Row 0 of the board is the top, so y is flipped back exactly as
                // MapController.Build flips the level file's rows.
                var tile = map.GetTile(new Coordinate(x, map.Height - 1 - row));
                // These are the level file's own symbols; for example, a laser with RotationCount
                // 1 prints '>' and a goal of team 2 prints 'c'.
                board[row, x] = tile == null ? '.' : tile.Type == TileType.Laser ? MapController.LaserSymbols[tile.RotationCount]
                    : tile.Type == TileType.Goal ? (char)('a' + tile.PlayerNumber) : tile.IsLocked ? '#' : 'B';
                if (tile != null && tile.Type == TileType.Laser)
                {
                    // Laser states are listed in board scan order: top row first, then left to
                    // right.
                    lasers += " " + mapController.GetBlock(tile.Id).GetComponent<Laser>().State;
                }
            }
        }

        var status = FormattableString.Invariant($"t={Time.time:0}s scene {EngineHost.SceneIndex} | players");
        for (var i = 0; i < game.PlayerCount; ++i)
        {
            var cell = game.Players[i].GetCell();
            if (!game.GetPlayerAlive(i))
            {
                status += $" {i + 1}:dead";
                continue;
            }
            status += $" {i + 1}:({cell.X},{cell.Y})";
            // A living player overwrites the cell's symbol; player index 0 prints '1'.
            board[map.Height - 1 - cell.Y, cell.X] = (char)('1' + i);
        }
        // Scores are listed for all MaxPlayerCount teams, not just PlayerCount, each as win
        // progress times MaximumScore to two decimals.
        status += " | team scores" + string.Concat(Enumerable.Range(0, GameController.MaxPlayerCount)
            .Select(team => FormattableString.Invariant($" {game.GetPlayerWinProgress(team) * game.MaximumScore:0.00}")));
        // The team is found by matching the game-over text colour against teamColors; a colour
        // that isn't in the array gives -1.
        status += " | lasers" + lasers + (game.Overlay.activeSelf
            ? $" | overlay in team {Array.IndexOf(game.teamColors, game.GameOverText.color)}'s colour" : " | no overlay");
        Console.WriteLine(status);
        for (var row = 0; row < map.Height; ++row)
        {
            Console.WriteLine(string.Concat(Enumerable.Range(0, map.Width).Select(x => board[row, x])));
        }
    }
}
