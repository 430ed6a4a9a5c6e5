using UnityEngine;

/// <summary>
/// A particle effect that plays once and removes its GameObject when it is over.
/// </summary>
public class OneOffParticleEffect : MonoBehaviour
{
    [Tooltip("Seconds from start until the effect is removed")]
    public float Duration = 1;

    public Color Color
    {
        set
        {
            foreach (var renderer in GetComponentsInChildren<Renderer>())
            {
                renderer.material.SetColor("_TintColor", value);
            }
        }
    }

    void Start()
    {
        Destroy(gameObject, Duration);
    }
}
