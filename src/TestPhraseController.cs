/*
 * Debug hook that adds an "Explode Test Phrase" button to the test UI, toggling a FracturedText
 * between exploding and restored. Whether it is active is an inspector property stored in
 * PlayerPrefs; when false, Awake hides the phrase's parent and disables this component, which
 * keeps Start from running, so no button is created.
 */
using System.Linq.Expressions;
using Fentalia;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TestPhraseController : InspectorPropertiesBehaviour
{
    [SerializeField] private FracturedText _fracturedText;

    private Button _testButton;

    [InspectorProperty] private bool IsActive
    {
        // Stored per type under the property named by the expression, defaulting to false.
        get { return PlayerPrefsTools.LoadProperty(GetType(), () => IsActive, false); }
        set { PlayerPrefsTools.SaveProperty(GetType(), () => IsActive, value); }
    }

    [UsedImplicitly]
    private void Awake()
    {
        _fracturedText.transform.parent.gameObject.SetActive(IsActive);
        if (!IsActive)
        {
            enabled = false;
        }
    }

    private void Start()
    {
        var testButtonsController = SceneSingleton<GameScene>.Instance.UIManager.GetComponentInChildren<TestButtonsController>(true);
        _testButton = Instantiate(testButtonsController.TestButtonPrefab, testButtonsController.Buttons.transform, false);
        _testButton.GetComponentInChildren<Text>(true).text = "Explode Test Phrase";
        _testButton.onClick.AddListener(ExplodeTestPhraseOnClick);
    }

    private void OnDestroy()
    {
        if (_testButton != null && !_testButton.IsDestroyed())
        {
            Destroy(_testButton.gameObject);
        }
    }

    /// <summary>
    /// A second press while exploding restores the phrase instead of exploding it again.
    /// </summary>
    private void ExplodeTestPhraseOnClick()
    {
        if (_fracturedText.IsExploding)
        {
            _fracturedText.Restore();
            return;
        }
        _fracturedText.Explode(FracturedTextWillDestroyCallback);
    }

    /// <summary>
    /// When OutOfViewRemover is about to remove the phrase, it is restored so the test can be run
    /// again.
    /// </summary>
    private bool FracturedTextWillDestroyCallback(GameObject go, Object[] toRemove)
    {
        _fracturedText.Restore();
        return false;
    }
}
