/*
 * Before each explosion, gives the FracturedExplosion the selected theme's combo settings.
 */
using Fentalia;

public class ThemedComboExplosion : ThemedExplosion
{
    protected override void FracturedExplosionOnWillExplode(FracturedExplosion fracturedExplosion)
    {
        fracturedExplosion.Settings = SceneSingleton<GameScene>.Instance.ThemeController.SelectedTheme.Combos;
    }
}
