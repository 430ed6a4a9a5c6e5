// Stand-in for the Rewired input plug-in, which can't be had here: four players whose buttons and
// axes are set by the host (the example or a test) as a controller would.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired;

public static class ReInput
{
    public static PlayerHelper players { get; } = new PlayerHelper();

    public sealed class PlayerHelper
    {
        readonly Player[] _players = { new Player(), new Player(), new Player(), new Player() };

        public Player GetPlayer(int playerId) => _players[playerId];
    }
}

public class Player
{
    /// <summary>
    /// The step in which each held button went down.
    /// </summary>
    readonly Dictionary<string, int> _heldSince = new Dictionary<string, int>();
    readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

    public bool GetButton(string actionName) => _heldSince.ContainsKey(actionName);

    /// <summary>
    /// True in the one step in which the button went down.
    /// </summary>
    public bool GetButtonDown(string actionName) => _heldSince.TryGetValue(actionName, out var step) && step == EngineHost.StepCount;

    public float GetAxis(string actionName) => _axes.GetValueOrDefault(actionName);

    public void SetButton(string actionName, bool down)
    {
        if (!down)
        {
            _heldSince.Remove(actionName);
        }
        else
        {
            _heldSince.TryAdd(actionName, EngineHost.StepCount);
        }
    }

    public void SetAxis(string actionName, float value) => _axes[actionName] = value;
}
