/*
 * ShakeScreen sets an intensity that Update turns into a random local offset of shakeTransform,
 * scaled by 0.2 and decreased linearly to zero.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [System.Serializable]
    public struct ShakeConfig
    {
        public float violence;
        public float duration;
    }

	public Transform shakeTransform;

    float shakiness;
    float reduceRate;

    private void Update()
    {
        shakeTransform.localPosition = Random.insideUnitSphere * shakiness * 0.2f;
        shakiness = Mathf.MoveTowards(shakiness, 0.0f, reduceRate * Time.deltaTime);
    }

    public void ShakeScreen(ShakeConfig config)
    {
        shakiness = config.violence;
        // Chosen so that shaking ends after duration seconds, e.g. violence 1 and duration 0.5
        // give 2 per second.
        reduceRate = shakiness / config.duration;
    }
}
