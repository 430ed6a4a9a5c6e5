using UnityEngine;

/// <summary>
/// A player on the map: walks cell to cell, pushes and turns tiles, and burns in lasers.
/// </summary>
public class Player : MonoBehaviour
{
    [Tooltip("Cells walked per second")]
    public float WalkSpeed = 4;
    public float MaxHealth = 1;

    int _playerNumber;
    Rewired.Player _rePlayer;
    MapController _mapController;
    GameController _gameController;
    Coordinate _cell;
    int _facing;
    float _health;
    Block _movingBlock;

    public void Initialize(int playerNumber, int teamNumber, Rewired.Player rePlayer, MapController mapController)
    {
        _playerNumber = playerNumber;
        _rePlayer = rePlayer;
        _mapController = mapController;
        _gameController = FindObjectOfType<GameController>();
        _cell = mapController.WorldToCell(transform.position);
        _health = MaxHealth;

        var color = _gameController.teamColors[teamNumber];
        foreach (var renderer in GetComponentsInChildren<Renderer>())
        {
            foreach (var mat in renderer.materials)
            {
                mat.SetColor("_Color", color);
                mat.SetColor("_EmissiveColor", color);
                mat.SetColor("_TintColor", color);
            }
        }
    }

    public void AssignRePlayer(Rewired.Player rePlayer)
    {
        _rePlayer = rePlayer;
    }

    /// <summary>
    /// The cell that the player stands on, or walks into.
    /// </summary>
    public Coordinate GetCell()
    {
        return _cell;
    }

    public void LaserDamage(float damage)
    {
        // Only the hit that takes the health to zero kills.
        if (_health <= 0)
        {
            return;
        }
        _health -= damage;
        if (_health <= 0)
        {
            _gameController.KillPlayer(_playerNumber);
        }
    }

    public void OnRespawn()
    {
        _health = MaxHealth;
        _cell = _mapController.WorldToCell(transform.position);
        _movingBlock = null;
    }

    void FixedUpdate()
    {
        var target = _mapController.CellToWorld(_cell);
        transform.position = Vector3.MoveTowards(transform.position, target, WalkSpeed * Time.fixedDeltaTime);
        // Input is read once the player stands on its cell and no block that it moves is moving.
        if (transform.position != target || _rePlayer == null || (_movingBlock != null && _movingBlock.GetMovingByPlayer(_playerNumber)))
        {
            return;
        }

        if (_rePlayer.GetButtonDown("RotateClockwise"))
        {
            MoveTile(MoveType.RotateClockwise);
        }
        else if (_rePlayer.GetButtonDown("RotateCounterClockwise"))
        {
            MoveTile(MoveType.RotateCounterClockwise);
        }

        var move = MoveTypeExtension.Vector2ToPushMoveType(new Vector2(_rePlayer.GetAxis("Horizontal"), _rePlayer.GetAxis("Vertical")));
        if (move == MoveType.None)
        {
            return;
        }
        _facing = (int)move - (int)MoveType.PushUp;
        transform.rotation = Quaternion.Euler(0, 0, -90 * _facing);

        var next = MapController.GetNeighbour(_cell, _facing);
        if (_mapController.IsCellFree(next))
        {
            _cell = next;
        }
        else
        {
            MoveTile(move);
        }
    }

    /// <summary>
    /// Pushes or turns the tile that the player faces, where there is one and it can move.
    /// </summary>
    void MoveTile(MoveType moveType)
    {
        var cell = MapController.GetNeighbour(_cell, _facing);
        var tile = _mapController.IsInside(cell) ? _mapController.Map.GetTile(cell) : null;
        if (tile == null)
        {
            return;
        }
        var block = _mapController.GetBlock(tile.Id);
        if (block.GetCanMove(moveType, _playerNumber))
        {
            block.StartMove(moveType, _playerNumber);
            _movingBlock = block;
        }
    }
}
