/*
 * Moves this transform to one of several local positions precomputed in Awake, chosen by how many
 * points are active.
 */
using System;
using Fentalia;
using UnityEngine;

public class FromPointsController : MonoBehaviour
{
    [SerializeField]
    public Transform[] Points;

    [NonSerialized]
    public Transform MyTransform;

    private Vector3[] _positions;

    /// <summary>
    /// pointsCount must be between 1 and Points.Length.
    /// </summary>
    public void SetActivePointsCount(int pointsCount)
    {
        MyTransform.localPosition = _positions[pointsCount - 1];
    }

    private void Awake()
    {
        MyTransform = transform;

        Vector3 localPosition = MyTransform.localPosition;
        int count = Points.Length;
        // Needs at least two Points; the positions step by half the first spacing. With four
        // points, _positions[3] is the start position and _positions[0] is three steps away.
        Vector3 step = (Points[1].localPosition - Points[0].localPosition) * 0.5f;
        float index = 0;
        _positions = new Vector3[count];

        while (--count >= 0)
        {
            _positions[count] = localPosition + step * index++;
        }
    }

    private void OnDestroy()
    {
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }
}
