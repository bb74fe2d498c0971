/*
 * Base for components that set a sibling FracturedExplosion's settings just before it explodes:
 * Awake hooks the subclass method to WillExplode and OnDestroy unhooks it. A FracturedExplosion
 * must be on the same GameObject.
 */
using Fentalia;
using UnityEngine;

public abstract class ThemedExplosion : MonoBehaviour
{
    private FracturedExplosion _fracturedExplosion;

    protected abstract void FracturedExplosionOnWillExplode(FracturedExplosion fracturedExplosion);

    private void Awake()
    {
        _fracturedExplosion = GetComponent<FracturedExplosion>();
        _fracturedExplosion.WillExplode += FracturedExplosionOnWillExplode;
    }

    private void OnDestroy()
    {
        _fracturedExplosion.WillExplode -= FracturedExplosionOnWillExplode;
    }
}
