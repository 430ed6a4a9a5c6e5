/*
 * Turns level text into a grid of tiles plus one spawned Block per tile, then serves as the
 * authority on where tiles are. Build must run first, because it sets Map, the block array and the
 * GameController that the player lookups read. Players and blocks ask IsCellFree and
 * IsTileMovable. StartMovingTile then changes the map at once and returns the pose to animate
 * toward, and StopMovingTile releases the grab. Tiles are found by id with a full scan of the map,
 * and GetLaserPath traces beams over the same grid.
 */
using UnityEngine;

/// <summary>
/// Builds the map from the level file, and keeps its tiles: their moves and the lasers' paths.
/// </summary>
public class MapController : MonoBehaviour
{
    /// <summary>
    /// The cell one step away in each direction, indexed by rotation count: up, right, down, left.
    /// </summary>
    static readonly Coordinate[] Directions = { new Coordinate(0, 1), new Coordinate(1, 0), new Coordinate(0, -1), new Coordinate(-1, 0) };
    /// <summary>
    /// A symbol's index here is the laser's rotation count: '^' is 0 (up), '&gt;' 1, 'v' 2, '&lt;'
    /// 3, matching Directions.
    /// </summary>
    public const string LaserSymbols = "^>v<";

    [Header("Level")]
    public TextAsset Level;
    public Block BlockPrefab;
    public Block LaserPrefab;
    public Block GoalPrefab;
    public Floor Floor;

    [Header("Audio")]
    public AudioPlayer.AudioEffect MoveAudio;
    public AudioPlayer.AudioEffect TurnAudio;

    public Map Map { get; private set; }

    /// <summary>
    /// This is indexed by tile id. Ids run densely from 0, and width*height is enough even when
    /// every cell holds a tile.
    /// </summary>
    Block[] _blocks;
    GameController _gameController;
    bool _built;

    public bool GetBuilt()
    {
        return _built;
    }

    public void Build()
    {
        _gameController = FindObjectOfType<GameController>();
        // Carriage returns are removed and the text is trimmed, so Windows line endings and
        // surrounding blank lines don't add rows. Every row must be at least as long as the first,
        // which sets the width.
        var rows = Level.text.Replace("\r", "").Trim().Split('\n');
        var width = rows[0].Length;
        var height = rows.Length;
        Map = new Map(width, height, 0);
        _blocks = new Block[width * height];
        var id = 0;

        for (var row = 0; row < height; ++row)
        {
            for (var x = 0; x < width; ++x)
            {
                var symbol = rows[row][x];
                // The file's top line is the highest y; with height 8, row 0 becomes y 7.
                var coord = new Coordinate(x, height - 1 - row);
                if (symbol >= '1' && symbol <= '4')
                {
                    // Digits 1 to 4 set the spawn of players 0 to 3 and leave the cell empty; a
                    // repeated digit overwrites the earlier spawn.
                    Map.PlayerSpawns[symbol - '1'] = coord;
                    continue;
                }
                // id grows only when a cell gets a tile, so ids run 0 to n-1 in scan order and
                // match indexes in _blocks.
                var tile = new Tile { Id = id, PlayerNumber = -1 };
                Block prefab;
                if (symbol == '#' || symbol == 'B')
                {
                    tile.Type = TileType.Block;
                    tile.IsLocked = symbol == '#';
                    prefab = BlockPrefab;
                }
                else if (LaserSymbols.IndexOf(symbol) >= 0)
                {
                    tile.Type = TileType.Laser;
                    tile.RotationCount = LaserSymbols.IndexOf(symbol);
                    prefab = LaserPrefab;
                }
                else if (symbol >= 'a' && symbol <= 'd')
                {
                    tile.Type = TileType.Goal;
                    tile.PlayerNumber = symbol - 'a';
                    prefab = GoalPrefab;
                }
                else
                {
                    // Any other symbol, such as '.', leaves the cell empty and uses no id.
                    continue;
                }
                Map.SetTile(coord, tile);
                // The block is spawned unrotated at its cell; its rotation comes from the
                // TransformInfo given to Initialize.
                _blocks[id] = Instantiate(prefab, CellToWorld(coord), Quaternion.identity);
                // Block indexes the team colours with its team, so a tile with none takes team 0.
                _blocks[id].Initialize(id, Mathf.Max(tile.PlayerNumber, 0), this, GetTransformInfo(coord, tile.RotationCount));
                id++;
            }
        }

        foreach (var spawn in Map.PlayerSpawns)
        {
            // One object tagged "Respawn" is made for each entry in PlayerSpawns, at that cell.
            var spawnPoint = new GameObject("Spawn point") { tag = "Respawn" };
            spawnPoint.transform.position = CellToWorld(spawn);
        }

        Floor.SetSize(width, height);
        // Cells lie at integers 0 to width-1, so (width-1)/2 is the grid's centre; with width 10
        // that is 4.5. A z of 0.5 puts the floor behind the tiles at z 0.
        Floor.transform.position = new Vector3((width - 1) / 2f, (height - 1) / 2f, 0.5f);
        _built = true;
    }

    public Block GetBlock(int id)
    {
        return _blocks[id];
    }

    public Vector3 CellToWorld(Coordinate cell)
    {
        return new Vector3(cell.X, cell.Y, 0);
    }

    public Coordinate WorldToCell(Vector3 position)
    {
        // This rounds to the nearest cell, so a position partway between cells maps to the closer
        // one.
        return new Coordinate(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y));
    }

    /// <summary>
    /// The cell next to the given one, in a direction counted like RotationCount.
    /// </summary>
    public static Coordinate GetNeighbour(Coordinate cell, int direction)
    {
        // direction must be 0 to 3. For example, cell (2,3) with direction 1 gives (3,3).
        return new Coordinate(cell.X + Directions[direction].X, cell.Y + Directions[direction].Y);
    }

    /// <summary>
    /// Inside the map, with no tile and no living player on it.
    /// </summary>
    public bool IsCellFree(Coordinate cell)
    {
        // The bounds are checked first so that GetTile is never asked about a cell outside the
        // map.
        return IsInside(cell) && Map.GetTile(cell) == null && GetLivingPlayerAt(cell) < 0;
    }

    public bool IsTileMovable(int id, int playerNum, MoveType moveType)
    {
        var coord = FindTile(id);
        var tile = Map.GetTile(coord);
        // A locked tile or one already grabbed refuses every move. Rotations need nothing more,
        // but pushes also need a free cell beyond.
        if (tile.IsLocked || tile.IsBeingGrabbed)
        {
            return false;
        }
        // The push direction is the enum offset from PushUp; for example, PushLeft (4) minus
        // PushUp (1) gives 3, left.
        return !moveType.IsPush() || IsCellFree(GetNeighbour(coord, (int)moveType - (int)MoveType.PushUp));
    }

    /// <summary>
    /// The tile is grabbed by the player and moved in the map at once; returns where it ends.
    /// </summary>
    public TransformInfo StartMovingTile(int id, int playerNum, MoveType moveType)
    {
        var coord = FindTile(id);
        var tile = Map.GetTile(coord);
        // These grab flags stay set until StopMovingTile, and meanwhile IsTileMovable refuses the
        // tile.
        tile.IsBeingGrabbed = true;
        tile.GrabbingPlayerNumber = playerNum;
        tile.CurrentMove = moveType;

        if (moveType.IsPush())
        {
            // The map changes at once, so the destination counts as occupied while the block is
            // still animating toward it.
            Map.ClearTile(coord);
            coord = GetNeighbour(coord, (int)moveType - (int)MoveType.PushUp);
            Map.SetTile(coord, tile);
        }
        else
        {
            // Adding 3 is subtracting 1 modulo 4; a laser at 0 ('^') turned counter-clockwise
            // becomes 3 ('<').
            tile.RotationCount = (tile.RotationCount + (moveType == MoveType.RotateClockwise ? 1 : 3)) % 4;
        }
        // Each rotation step is -90 degrees about z, so count 2 gives -180.
        return GetTransformInfo(coord, tile.RotationCount);
    }

    public void StopMovingTile(int id)
    {
        var tile = Map.GetTile(FindTile(id));
        tile.IsBeingGrabbed = false;
        tile.CurrentMove = MoveType.None;
    }

    /// <summary>
    /// Fills path with the centre of the laser's cell and of each cell that its beam enters, up to
    /// the first living player, tile or the map's edge.
    /// </summary>
    public LaserHit GetLaserPath(int id, Vector3[] path)
    {
        var coord = FindTile(id);
        var direction = Map.GetTile(coord).RotationCount;
        path[0] = CellToWorld(coord);
        // length counts the points filled so far, starting with the laser's own cell.
        var length = 1;

        // The beam also stops when path is full; a beam that long ends with type None.
        while (length < path.Length)
        {
            coord = GetNeighbour(coord, direction);
            if (!IsInside(coord))
            {
                break;
            }
            // The centre of the cell that is hit is added before the check, so the beam ends on
            // that centre.
            path[length++] = CellToWorld(coord);

            // A living player is checked before any tile in the same cell.
            var player = GetLivingPlayerAt(coord);
            if (player >= 0)
            {
                return new LaserHit(LaserHitType.Player, length, player);
            }
            var tile = Map.GetTile(coord);
            if (tile != null)
            {
                // Any tile other than a goal, including another laser, stops the beam with None; a
                // goal reports its team.
                return tile.Type == TileType.Goal ? new LaserHit(LaserHitType.Goal, length, tile.PlayerNumber) : new LaserHit(LaserHitType.None, length, -1);
            }
        }
        // A laser at (0,0) facing right in a 5-wide empty row fills x 0 to 4 and returns length 5
        // with None.
        return new LaserHit(LaserHitType.None, length, -1);
    }

    TransformInfo GetTransformInfo(Coordinate coord, int rotationCount)
    {
        return new TransformInfo { Position = CellToWorld(coord), Rotation = Quaternion.Euler(0, 0, -90 * rotationCount) };
    }

    public bool IsInside(Coordinate cell)
    {
        return cell.X >= 0 && cell.Y >= 0 && cell.X < Map.Width && cell.Y < Map.Height;
    }

    Coordinate FindTile(int id)
    {
        // Each call scans the whole map, with cost width times height, and throws when no tile has
        // the id.
        for (var x = 0; x < Map.Width; ++x)
        {
            for (var y = 0; y < Map.Height; ++y)
            {
                var tile = Map.Tiles[x, y];
                if (tile != null && tile.Id == id)
                {
                    return new Coordinate(x, y);
                }
            }
        }
        throw new System.ArgumentException("No tile has id " + id);
    }

    int GetLivingPlayerAt(Coordinate cell)
    {
        var players = _gameController.Players;
        for (var i = 0; i < players.Length; ++i)
        {
            // A player with an inactive GameObject counts as dead. GetCell gives the cell that a
            // player is walking into, so that cell is already taken.
            if (players[i] != null && players[i].gameObject.activeSelf && players[i].GetCell().X == cell.X && players[i].GetCell().Y == cell.Y)
            {
                return i;
            }
        }
        return -1;
    }
}
