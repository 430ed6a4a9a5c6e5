/*
 * Animates one map tile through a move that the map allows. StartMove checks the move with the map
 * controller and registers it there, records the start pose and the target, and plays a push or
 * turn sound. FixedUpdate then eases the position and the model rotation along moveCurve over
 * blockMoveDuration, and tells the map when the move has stopped. Initialize must run first,
 * because it supplies the map controller and tints the team-colored renderers.
 */
using UnityEngine;

/// <summary>
/// Script on all blocks and moving parts
/// </summary>
public class Block : MonoBehaviour
{
    /// <summary>
    /// Seconds per move. For example, a move started at fixed time 10.0 is half-way in raw progress
    /// at 10.2 and done by 10.4.
    /// </summary>
    const float blockMoveDuration = 0.4f;

    public AnimationCurve moveCurve;

    /// <summary>
    /// Rotation is applied to this child model, while position goes to the block's own transform.
    /// </summary>
    public Transform blockModel;

    [HideInInspector]
    public int id;
    [HideInInspector]
    public int teamNumber;

    public Renderer[] teamColorRenderers;

    MapController mapController;

    // Variables to interpolate movement
    float moveStartTime;
    Vector3 moveStartPosition;
    Quaternion moveStartRotation;
    Vector3 moveTargetPosition;
    Quaternion moveTargetRotation;

    // Needed to set the correct animation state on the player
    int movingPlayerNum;
    /// <summary>
    /// Set by StartMove and cleared only when FixedUpdate finishes the move, whereas GetMoving
    /// depends on elapsed time alone.
    /// </summary>
    bool moving;
    
    public void Initialize(int id, int teamNumber, MapController mapController, TransformInfo transformInfo)
    {
		this.id = id;
		this.mapController = mapController;
        blockModel.rotation = transformInfo.Rotation;
        transform.position = transformInfo.Position;

        this.teamNumber = teamNumber;

		SetColor(FindObjectOfType<GameController>().teamColors[teamNumber]);
    }

    public void StartMove(MoveType moveType, int playerNum)
	{
		if(mapController.IsTileMovable(id, playerNum, moveType))
        {
            moveStartPosition = transform.position;
            moveStartRotation = blockModel.rotation;
            moveStartTime = Time.fixedTime;

			var moveTarget = mapController.StartMovingTile(id, playerNum, moveType);
            moving = true;

            moveTargetPosition = moveTarget.Position;
            moveTargetRotation = moveTarget.Rotation;
            movingPlayerNum = playerNum;

            AudioPlayer.Instance.Play(moveType.IsPush() ? mapController.MoveAudio : mapController.TurnAudio, transform);
        }
    }

    public bool GetCanMove(MoveType moveType, int playerNum)
    {
        return mapController.IsTileMovable(id, playerNum, moveType);
    }

    public bool GetMoving()
	{
	    return Time.fixedTime < moveStartTime + blockMoveDuration;
	}

    public bool GetMovingByPlayer(int playerNum)
    {
        return GetMoving() && movingPlayerNum == playerNum;
    }

	void FixedUpdate()
    {
		if(moving)
        {
			float progress = Mathf.Clamp01((Time.fixedTime - moveStartTime) / blockMoveDuration);
            progress = moveCurve.Evaluate(progress);

            transform.position = Vector3.Lerp(moveStartPosition, moveTargetPosition, progress);
            blockModel.rotation = Quaternion.Slerp(moveStartRotation, moveTargetRotation, progress);

            // Ending depends on the curve's output rather than on raw time, so the curve must
            // reach 1 at its end for the map to be told that the move stopped.
            if(progress >= 1)
            {
                moving = false;
                mapController.StopMovingTile(id);
            }
        }
    }

    void SetColor(Color color)
    {
        // Only renderers that are both children of this block and listed in teamColorRenderers are
        // tinted, with the color written to three shader property names on each of their
        // materials.
        foreach(var renderer in GetComponentsInChildren<Renderer>())
        {
            for(var i = 0; i < teamColorRenderers.Length; ++i)
            {
                if(teamColorRenderers[i] == renderer)
                {
                    foreach(var mat in renderer.materials)
                    {
                        mat.SetColor("_Color", color);
                        mat.SetColor("_EmissiveColor", color);
                        mat.SetColor("_TintColor", color);
                    }
                    break;
                }
            }
        }
    }
}
