/*
 * Once at start, shifts the object left by rightOffset times the screen's aspect-ratio excess over
 * 16:9.
 */
using UnityEngine;

public class SpriteAnchor : MonoBehaviour
{
    public int rightOffset;

    private void Start()
    {
        float ratio = (float)Screen.width / (float)Screen.height;
        float diff = (ratio / 1.7778f) - 1.0f;
        transform.position = new Vector3(transform.position.x - (diff * rightOffset), transform.position.y, transform.position.z);
    }
}
