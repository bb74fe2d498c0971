using System;
using Fentalia;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Frame of walls around a key tile. Type gives the walls at Angle0 (II: left and right, L: left
/// and bottom, C: all but right, O: all four); the rotation turns them counter-clockwise in
/// quarter turns. A wall ends match lines on its side. Highlight reports how strongly the frame
/// shows its match state, following the move while it gathers or loses a match.
/// </summary>
public class TileBorder : MonoBehaviour
{
	public enum Match
	{
		None,
		Match,
		Losing,
		Gathering
	}

	[Serializable]
	public class EnumArray : Fentalia.EnumArray<TileBorder>
	{
	}

	[SerializeField]
	private BorderType _type;
	[SerializeField]
	private UnityEvent _keyIn;
	[SerializeField]
	private UnityEvent _keyOut;
	[SerializeField]
	private UnityFloatEvent _willKeyIn;
	[SerializeField]
	private UnityFloatEvent _highlight;

	[NonSerialized]
	public bool IsWillKeyIn;
	[NonSerialized]
	public bool IsWillKeyOut;

	private TileRotation _rotation;
	private Match _matchType;

	public BorderType Type { get { return _type; } }

	public Match MatchType
	{
		get { return _matchType; }
		set
		{
			_matchType = value;
			_highlight.Invoke(GetHighlight(0f));
		}
	}

	public static TileBorder New(TileBorder prefab, Transform parent, TileRotation rotation)
	{
		var border = Instantiate(prefab, parent, false);
		border._rotation = rotation;
		border.transform.localRotation = Quaternion.Euler(0f, 0f, 90f * (int)rotation);
		return border;
	}

	public bool HasBorder(TileSide side)
	{
		var count = (int)TileSide.Count;
		var sideAtAngle0 = (TileSide)(((int)side - (int)_rotation + count) % count);
		switch (_type)
		{
			case BorderType.II:
				return sideAtAngle0 == TileSide.Left || sideAtAngle0 == TileSide.Right;
			case BorderType.L:
				return sideAtAngle0 == TileSide.Left || sideAtAngle0 == TileSide.Bottom;
			case BorderType.C:
				return sideAtAngle0 != TileSide.Right;
			default:
				return true;
		}
	}

	public void InvokeKeyIn()
	{
		_keyIn.Invoke();
	}

	public void InvokeKeyOut()
	{
		_keyOut.Invoke();
	}

	/// <summary>
	/// Key out reports reversed progress, as EnergySkin does.
	/// </summary>
	public void UpdateMoveDistance(float moveDistance)
	{
		if (IsWillKeyIn)
		{
			_willKeyIn.Invoke(moveDistance);
		}
		else if (IsWillKeyOut)
		{
			_willKeyIn.Invoke(1f - moveDistance);
		}
		_highlight.Invoke(GetHighlight(moveDistance));
	}

	public void SetupCloneFrom(TileBorder other)
	{
		_rotation = other._rotation;
		_matchType = other._matchType;
		IsWillKeyIn = other.IsWillKeyIn;
		IsWillKeyOut = other.IsWillKeyOut;
	}

	private float GetHighlight(float moveDistance)
	{
		switch (_matchType)
		{
			case Match.Match:
				return 1f;
			case Match.Losing:
				return 1f - moveDistance;
			case Match.Gathering:
				return moveDistance;
			default:
				return 0f;
		}
	}
}
