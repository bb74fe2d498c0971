using UnityEngine;
using UnityEngine.Events;

public class NonCurvedPathMover : MonoBehaviour
{
    private Vector3[] _path;
    private GameObject _gameObject;
    private System.Collections.Hashtable _hash;
    private string _onComplete;
    private GameObject _onCompleteTarget;
    private UnityEvent[] _events;

    private int _currentPoint;
    private float _totalPathLength;
    private float _sCurveFactorsSum;
	
    public void Move(Vector3[] path, GameObject gameObject, System.Collections.Hashtable hash, string onComplete, GameObject onCompleteTarget, UnityEvent[] events = null)
    {
        _path = path;
        _gameObject = gameObject;
        _hash = hash;
        _onComplete = onComplete;
        _onCompleteTarget = onCompleteTarget;
        _events = events;
        _currentPoint = 0;
		
        CalculateTotalPathLength();
        DoMove();
    }

    /// <summary>
    /// Copies the caller's table for each segment, so the Adds below never meet keys from an
    /// earlier segment. The caller's table must not hold "position", "oncomplete" or
    /// "oncompletetarget".
    /// </summary>
    private void DoMove()
    {
        var hash = new System.Collections.Hashtable();
        foreach (System.Collections.DictionaryEntry entry in _hash)
        {
            hash[entry.Key] = entry.Value;
        }
        hash.Add("position", _path[_currentPoint]);

        if (hash.ContainsKey("time"))
        {
            // The segment's share of the path bends its share of the time, and the shares add up
            // to the whole time. "time" must be a boxed float for the cast.
            hash["time"] = ((float)hash["time"]) * GetSCurveFactor(_currentPoint) / _sCurveFactorsSum;
        }
		
        if (_path.Length > _currentPoint + 1)
        {
            // iTween calls DoMove by name on this mover when this segment ends, which chains the
            // next point.
            hash.Add("oncomplete", "DoMove");
            hash.Add("oncompletetarget", gameObject);
        }
        else
        {
            hash.Add("oncomplete", _onComplete);
            hash.Add("oncompletetarget", _onCompleteTarget);
        }

        iTween.MoveTo(_gameObject, hash);
		
        if ((_events != null) && (_events.Length > _currentPoint) && (_events[_currentPoint] != null))
        {
            _events[_currentPoint].Invoke();
        }
		
        // Advanced after the events, so event i fires as segment i starts.
        _currentPoint++;
    }

    private void CalculateTotalPathLength()
    {
        _totalPathLength = 0;
        for (var i = 0; i < _path.Length; i++)
        {
            _totalPathLength += GetSegmentLength(i);
        }
        _sCurveFactorsSum = 0;
        for (var i = 0; i < _path.Length; i++)
        {
            _sCurveFactorsSum += GetSCurveFactor(i);
        }
    }

    /// <summary>
    /// A segment's share of the path, bent: 0.5 gives 0.5, 1 gives 1, and 0.25 gives 0.4375.
    /// </summary>
    private float GetSCurveFactor(int pointNumber)
    {
        var factor = GetSegmentLength(pointNumber) / _totalPathLength;
        return 4 * Mathf.Pow(factor - 0.5f, 3) + 0.5f;
    }

    private float GetSegmentLength(int pointNumber)
    {
        // The first segment is measured from the object's position at the time of measuring.
        var prevPoint = pointNumber == 0 ? _gameObject.transform.position : _path[pointNumber - 1];
        return Vector3.Distance(prevPoint, _path[pointNumber]);
    }
}
