/*
 * LevelStone tracks a key made of parts and splits them into opened and closed arrays with
 * separate counts. Awake builds the split from global progress, and
 * SyncGameProgressForTestImmediate rebuilds it after progress is set directly. OpenPart opens the
 * first closed part and appends it to the opened array. Close undoes every opened part, so the key
 * counts as opened only when no closed parts remain.
 */
using Fentalia;
using UnityEngine;

public class LevelStone : MonoBehaviour
{
    public IntroducingId IntroducingId;

    [SerializeField]
    private LevelStonePart[] _parts;

    private LevelStonePart[] _closedParts;
    private int _closedPartsCount;

    private LevelStonePart[] _openedParts;
    private int _openedPartsCount;

    public int TotalPartsCount
    {
        get { return _parts.Length; }
    }

    public int OpenedPartsCount
    {
        get { return _openedPartsCount; }
    }

    public bool IsOpened
    {
        get { return _closedPartsCount == 0; }
    }

    public void OpenPart()
    {
        // Opens parts in their inspector order, always from the front of the closed array.
        var part = _closedParts[0];
        part.Open();
        _openedParts.AddLast(ref _openedPartsCount, part);
        _closedParts.RemoveFirst(ref _closedPartsCount);
    }

    public void Close()
    {
        while (_openedPartsCount > 0)
        {
            // Walks the opened parts from last to first and pushes each onto the front of the
            // closed array, which restores the original order.
            var part = _openedParts[--_openedPartsCount];
            part.Close();
            _closedParts.AddFirst(ref _closedPartsCount, part);
        }
    }

    public int Progress(int keyPartIndex)
    {
        if (0 <= keyPartIndex && keyPartIndex < _parts.Length)
        {
            return _parts[keyPartIndex].Progress;
        }

        // An out-of-range index falls back to the first part's progress.
        return _parts[0].Progress;
    }

    public bool IsPassingProgress(int progress)
    {
        var i = _parts.Length;

        while (--i >= 0)
        {
            if (_parts[i].IsPassingProgress(progress))
            {
                return true;
            }
        }

        return false;
    }

    public void SyncGameProgressForTestImmediate()
    {
        SetupOpenedAndClosedParts();
    }

    private void Awake()
    {
        SetupOpenedAndClosedParts();
    }

    private void SetupOpenedAndClosedParts()
    {
        // Both arrays are sized to the full part count, so either one can hold every part.
        var count = _parts.Length;

        _openedParts = new LevelStonePart[count];
        _closedParts = new LevelStonePart[count];
        _openedPartsCount = _closedPartsCount = 0;

        for (var i = 0; i < count; i++)
        {
            var part = _parts[i];

            if (part.IsOpened)
            {
                _openedParts.AddLast(ref _openedPartsCount, part);
            }
            else
            {
                _closedParts.AddLast(ref _closedPartsCount, part);
            }
        }
    }

    private void ActivateHighlight()
    {
        // The highlight is the stone's first child.
        var highlight = transform.GetChild(0);
        highlight.gameObject.SetActive(true);
    }
}
