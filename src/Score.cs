/*
 * Shows a floating score popup. New creates a RectTransform wrapper at a world position under a UI
 * parent, instantiates the prefab inside it and gives the wrapper to the explosion as its root
 * transform. Each Show method spawns the score digits, adds a label drawn at random from one
 * weighted set when one applies, and then enables the fractured explosion. Awake precomputes the
 * weights that RandomValue draws from.
 */
using Fentalia;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class Score : MonoBehaviour
{
    #region Serailized Fields

    [SerializeField] private FracturedExplosion _explosion;

    [Space]
    [SerializeField] private Transform[] _digits;

    [Space]
    [SerializeField] private WeighedGameObjects _combo1;
    [SerializeField] private WeighedGameObjects _combo2;
    [SerializeField] private WeighedGameObjects _combo3;
    [SerializeField] private WeighedGameObjects _fragment;
    [SerializeField] private WeighedGameObjects _key;

    #endregion

    #region Cache variables

    private GameObject _wrapper;
    private int _scoreValue;

    #endregion

    public static Score New(GameObject prefab, RectTransform parent, Vector3 position, int scoreValue)
    {
        // The wrapper is given a RectTransform so that it can sit in the UI hierarchy.
        var wrapper = new GameObject("Score wrapper", new[] {typeof(RectTransform)});
        var wrapperTransform = wrapper.transform;
        wrapperTransform.SetParent(parent, false);
        wrapperTransform.position = position;
        
        var gameObject = Instantiate(prefab, wrapper.transform, false);
        var score = gameObject.GetComponent<Score>();

        score._wrapper = wrapper;
        score._scoreValue = scoreValue;
        score._explosion.RootTransform = wrapperTransform;

        return score;
    }

    #region Standart US

    [UsedImplicitly]
    private void Awake()
    {
        _combo1.CalculateWeights();
        _combo2.CalculateWeights();
        _combo3.CalculateWeights();
        _fragment.CalculateWeights();
        _key.CalculateWeights();
    }

    #endregion

    #region Explosions

    public void ShowScore()
    {
        // A plain score shows only the digits and no label.
        Explode(null);
    }

    public void ShowCombo1()
    {
        Explode(_combo1.RandomValue());
    }

    public void ShowCombo2()
    {
        Explode(_combo2.RandomValue());
    }

    public void ShowCombo3()
    {
        Explode(_combo3.RandomValue());
    }

    public void ShowFragment()
    {
        Explode(_fragment.RandomValue());
    }

    public void ShowKey()
    {
        Explode(_key.RandomValue());
    }

    private void Explode(GameObject labePrefab)
    {
        // The digits and the label are created before the explosion is enabled.
        SetScoreDigits();

        if (labePrefab != null)
        {
            Instantiate(labePrefab, _explosion.transform, false);
        }

        _explosion.enabled = true;
    }

    private void SetScoreDigits()
    {
        // The split covers values below 100. For example, 47 puts digit 4 in slot 0 and digit 7 in
        // slot 1, while 5 fills only slot 0.
        if (_scoreValue < 10)
        {
            Instantiate(GameScene.Instance.DigitPrefabs[_scoreValue], _digits[0], false);
        }
        else
        {
            Instantiate(GameScene.Instance.DigitPrefabs[_scoreValue/ 10], _digits[0], false);
            Instantiate(GameScene.Instance.DigitPrefabs[_scoreValue % 10], _digits[1], false);
        }
    }

    #endregion
}
