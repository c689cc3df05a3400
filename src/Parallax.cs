/*
 * Background layer that follows the camera by the fraction parallaxEffect of the camera's x. When
 * the camera leaves the layer's span, the anchor shifts by one sprite width, so the layer repeats.
 */
using UnityEngine;

public class Parallax : MonoBehaviour
{
    private float bgLength, bgStartPosition;

    public GameObject camera;
    public float parallaxEffect;

    // Start is called before the first frame update
    void Start()
    {
        bgStartPosition = transform.position.x;
        bgLength = GetComponent<SpriteRenderer>().bounds.size.x;
    }

    // Update is called once per frame
    void Update()
    {
        // Example with parallaxEffect 0.3, camera x 100, start 0 and width 50: distBg 30 moves the
        // layer, and tempBg 70 exceeds 50, so start becomes 50.
        float tempBg = camera.transform.position.x * (1 - parallaxEffect);
        float distBg = camera.transform.position.x * parallaxEffect;

        transform.position = new Vector3(bgStartPosition + distBg, transform.position.y, transform.position.z);

        if(tempBg > bgStartPosition + bgLength)
        {
            bgStartPosition += bgLength;
        }
        else if (tempBg < bgStartPosition)
        {
            bgStartPosition -= bgLength;
        }

    }
}
