/*
 * Checks at intervals of CheckFrequency seconds of scaled time whether this object has left an
 * enlarged area around the main camera's view, and destroys it if so.
 */
using UnityEngine;

public class OutScreenRemover : MonoBehaviour
{
    private const float RemovingRectCoefficient = 1.5f;

    public float CheckFrequency = 1f;
    private float _time = 0f;

    private void Start()
    {
        _time = 0f;
    }

    private void Update()
    {
        // Time accumulates until it reaches CheckFrequency, then resets.
        if ((_time += Time.deltaTime) < CheckFrequency)
        {
            return;
        }
        _time = 0f;
        if (IsObjectOutsideTheScreen(gameObject))
        {
            Destroy(gameObject);
        }
    }

    bool IsObjectOutsideTheScreen(GameObject gameObject)
    {
        Rect removingRect = GetRemovingRect();
        Vector3 objectPosition = Camera.main.WorldToViewportPoint(gameObject.transform.position);
        return !removingRect.Contains(objectPosition);
    }

    /// <summary>
    /// With a camera rect of (0, 0, 1, 1), width and height grow to 1.5 and x and y shift to -0.25.
    /// That covers viewport coordinates from -0.25 to 1.25 on both axes.
    /// </summary>
    Rect GetRemovingRect()
    {
        Rect removingRect = Camera.main.rect;
        removingRect.width *= RemovingRectCoefficient;
        removingRect.height *= RemovingRectCoefficient;
        float deltaSize = 0.25f;
        removingRect.x -= deltaSize;
        removingRect.y -= deltaSize;
        return removingRect;
    }
}
