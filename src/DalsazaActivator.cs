/*
 * Activates or hides the serialized _dalsaza object once in Awake, using a bool that
 * PlayerPrefsTools stores per type and property and the inspector edits.
 */
using System.Linq.Expressions;

using UnityEngine;

using Fentalia;

public class DalsazaActivator : InspectorPropertiesBehaviour
{
    [SerializeField]
    private GameObject _dalsaza;

    [InspectorProperty]
    private bool AmIDalsaza
    {
        get { return PlayerPrefsTools.LoadProperty(GetType(), () => AmIDalsaza); }
        set { PlayerPrefsTools.SaveProperty(GetType(), () => AmIDalsaza, value); }
    }


    private void Awake()
    {
        _dalsaza.SetActive(AmIDalsaza);
    }
}
