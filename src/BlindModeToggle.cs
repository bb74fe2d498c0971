/*
 * Shows blind mode as on whenever clean tiles are off, and passes On and Off to the level
 * controller's SetBlindMode.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlindModeToggle : MonoBehaviour
{
    [SerializeField] private Toggle _toggle;
    
    private void Awake()
    {
        var toggleEvents = _toggle.GetComponent<Fentalia.ToggleEvents>();
        // Unity's object-to-bool test: false when the toggle has no ToggleEvents component, so the
        // value is set on the Toggle itself.
        if (toggleEvents)
        {
            toggleEvents.SetIsOn(!Fentalia.SceneSingleton<GameScene>.Instance.SettingsController.IsCleanTiles);
        }
        else
        {
            _toggle.isOn = !Fentalia.SceneSingleton<GameScene>.Instance.SettingsController.IsCleanTiles;
        }
    }

    public void On()
    {
        Fentalia.SceneSingleton<GameScene>.Instance.LevelController.SetBlindMode(true);
    }
    
    public void Off()
    {
        Fentalia.SceneSingleton<GameScene>.Instance.LevelController.SetBlindMode(false);
    }
}
