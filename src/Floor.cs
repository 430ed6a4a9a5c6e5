using UnityEngine;

/// <summary>
/// Resizes the floor and scales its texture to keep it 1:1 square.
/// </summary>
public class Floor : MonoBehaviour
{
    public Renderer Renderer;
    
	public void SetSize(int width, int height)
    {
        // The floor quad is scaled in X/Y, one unit per tile.
        transform.localScale = new Vector3(width, height, 1);
        // Tiling the texture once per unit keeps each texel square; for example, an 8x5 floor
        // repeats it 8x5 times.
        Renderer.material.mainTextureScale = new Vector2(width, height);
    }
}
