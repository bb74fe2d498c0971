/*
 * Before each explosion, gives the FracturedExplosion the selected theme's title settings.
 */
using Fentalia;

public class ThemedTitleExplosion : ThemedExplosion
{
    protected override void FracturedExplosionOnWillExplode(FracturedExplosion fracturedExplosion)
    {
        fracturedExplosion.Settings = SceneSingleton<GameScene>.Instance.ThemeController.SelectedTheme.Titles;
    }
}
