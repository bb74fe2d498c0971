/*
 * Shows and hides titles that sit under the first child, driving the Animator on the same object.
 * ShowTitle activates the indexed title before playing the showing animation. HideTitle only plays
 * the hiding animation and leaves the titles active.
 */
using Fentalia;

using UnityEngine;

public class TitlesController : MonoBehaviour
{
    private const string TitleShowingAnimation = "TitleShowing";
    private const string TitleHidingAnimation = "TitleHiding";

    private Animator _animator;
    private Transform[] _titles;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _titles = transform.GetChild(0).GetChildren();
    }

    public void ShowTitle(int titleNumber)
    {
        _titles[titleNumber].gameObject.SetActive(true);
        _animator.Play(TitleShowingAnimation);
    }

    public void HideTitle()
    {
        _animator.Play(TitleHidingAnimation);
    }
}
