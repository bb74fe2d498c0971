/*
 * Each part holds a fixed progress step and counts as opened once global progress reaches that
 * step. Open and Close move global progress forward or back using that step.
 */
using Fentalia;
using UnityEngine;

public class LevelStonePart : MonoBehaviour
{
    [SerializeField]
    [ReadOnlyInInspector]
    private int _progress;

    public int Progress
    {
        get { return _progress; }
    }

    public bool IsOpened
    {
        get { return _progress <= GameScene.Instance.GameProgress.Progress; }
    }

    public void Open()
    {
        GameScene.Instance.GameProgress.GoNextStep(_progress);
    }

    public void Close()
    {
        GameScene.Instance.GameProgress.GoPreviousStep(_progress);
    }

    public bool IsPassingProgress(int progress)
    {
        // Matches when the part's step is one past the given progress. For example, step 5 matches
        // progress 4.
        return _progress == progress + 1;
    }
}
