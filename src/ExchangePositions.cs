/*
 * Copies world position and rotation between this object and a target, in either direction. The
 * target defaults to the main camera's grandparent transform when none is assigned.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ExchangePositions : MonoBehaviour 
{
    [SerializeField] private Transform _target;

    public void Start()
    {
        if (_target == null)
            _target = Camera.main.transform.parent.parent;
    }

    public void Send()
    {
        _target.transform.position = transform.position;
        _target.transform.rotation = transform.rotation;
    }

    public void Receive()
    {
        transform.position = _target.transform.position;
        transform.rotation = _target.transform.rotation;
    }
}
