/*
 * Sizes a goal's glow each physics step from its team's score, using a base size of 2 plus a pulse
 * whose strength grows with win progress and doubles while a laser hits the goal.
 */
using UnityEngine;

public class Goal : MonoBehaviour
{
    public AnimationCurve flashCurve;

    private Block _block;
    private GameController _gameController;
    private Glow _glow;

    void Awake()
    {
        _block = GetComponent<Block>();
        _gameController = FindObjectOfType<GameController>();
        _glow = GetComponentInChildren<Glow>();
    }

    void FixedUpdate()
    {
        var intensity = _gameController.GetPlayerWinProgress(_block.teamNumber) * 2;
        bool active = _gameController.IsGoalBeingHit(_block.teamNumber);
        intensity *= active ? 2 : 1;
        // Example: at half the target while being hit, 0.5*2*2+1 gives 3, so the size swings from
        // 2 up to 2+3 times the curve value.
        intensity += 1;

        float value = flashCurve.Evaluate((_gameController.GetPeriodicEffectTimeProgress(_block.teamNumber) * 0.15f) % 1.0f);

        _glow.Size = 2f + intensity * value;
    }
}
