/*
 * Keeps a glow quad facing the main camera each frame and exposes its uniform scale as Size,
 * starting at zero.
 */
using UnityEngine;

public class Glow : MonoBehaviour
{
    public Transform glowQuad;

    void Start()
    {
        Size = 0;
    }

    void Update()
    {

        transform.LookAt(Camera.main.transform.position);
    }

	public float Size
	{
        get
        {
            return glowQuad.localScale.x;
        }
        set
        {
            glowQuad.localScale = new Vector3(value, value, value);
		}
	}
}
