/*
 * Keeps the colour of the SpriteRenderer, ParticleSystem, TrailRenderer and UI Image on this
 * GameObject in step with a palette held by the scene's theme or room controller. Awake caches
 * whichever of those components exist and, in gradient mode, builds a two-key white gradient.
 * Update then reads the palette every frame and picks one entry (normal mode) or two entries
 * (gradient mode) by index. It pushes them to the components only when they differ from the values
 * last applied. Normal mode writes a flat colour to the sprite, the particle start colour and the
 * image; gradient mode writes the gradient to the particle start colour and the trail.
 */
using Fentalia;
using UnityEngine;
using UnityEngine.UI;

public class ColorWatcher : MonoBehaviour
{
    public ColorWatcherMode Mode;
    public ColorMode ColorMode;

    /// <summary>
    /// Palette index for the flat colour or for the gradient's start key; ColorNumber2 is the end
    /// key and is read only in gradient mode.
    /// </summary>
    public int ColorNumber;
    public int ColorNumber2;

    private Color _color;
    private Color _color2;

    private Gradient _gradient;

    private SpriteRenderer _spriteRenderer;
    private ParticleSystem _particleSystem;
    private TrailRenderer _trailRenderer;
    private Image _uiImage;

    /// <summary>
    /// Set after the first push, so the first Update always applies even when the palette colour
    /// equals the default (0,0,0,0) already held in _color.
    /// </summary>
    private bool _colorUpdated;
    private bool _gradientUpdated;

    void Awake()
    {
        LoadColoredComponents();
        InitGradient();
    }

    private void LoadColoredComponents()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _particleSystem = GetComponent<ParticleSystem>();
        _trailRenderer = GetComponent<TrailRenderer>();
        _uiImage = GetComponent<Image>();
    }

    private void InitGradient()
    {
        // Only gradient mode builds _gradient; UpdateGradient relies on the two colour keys
        // created here, at times 0 and 1.
        if (ColorMode != ColorMode.Gradient) { return; }

        _gradient = new Gradient()
        {
            alphaKeys = new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) },
            colorKeys = new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) }
        };

        _gradient.SetKeys(_gradient.colorKeys, _gradient.alphaKeys);

        // Applies the gradient during Awake when a particle system is present and both controllers
        // already exist, rather than waiting for the first Update.
        if (_particleSystem != null &&
            SceneSingleton<GameScene>.Instance.ThemeController != null &&
            SceneSingleton<GameScene>.Instance.RoomController != null)
        {
            Update();
        }
    }

    void Update()
    {
        NamedColor[] colors;

        if (ColorMode == ColorMode.Normal)
        {
            // Game reads the theme palette, Room reads the room palette, and any other mode reads
            // the theme's desk palette.
            colors = Mode == ColorWatcherMode.Game ?
                        SceneSingleton<GameScene>.Instance.ThemeController.ColorWatcherColors :
                        Mode == ColorWatcherMode.Room ?
                            SceneSingleton<GameScene>.Instance.RoomController.ColorWatcherColors :
                            SceneSingleton<GameScene>.Instance.ThemeController.ColorWatcherDeskColors;

            var newColor = colors[ColorNumber].Value;

            if (_color == newColor && _colorUpdated) { return; }

            UpdateColor(newColor);
        }
        else
        {
            colors = Mode == ColorWatcherMode.Game ?
                        SceneSingleton<GameScene>.Instance.ThemeController.ColorWatcherColors :
                        Mode == ColorWatcherMode.Room ?
                            SceneSingleton<GameScene>.Instance.RoomController.ColorWatcherColors :
                            SceneSingleton<GameScene>.Instance.ThemeController.ColorWatcherDeskColors;

            // Out-of-range indices skip the frame instead of throwing. For example, with a 3-entry
            // palette, ColorNumber2 = 3 leaves the previous gradient in place.
            if (ColorNumber >= colors.Length) { return; }
            var color1 = colors[ColorNumber].Value;

            if (ColorNumber2 >= colors.Length) { return; }
            var color2 = colors[ColorNumber2].Value;

            if (_color == color1 && _color2 == color2 && _gradientUpdated) { return; }


            UpdateGradient(color1, color2);
        }
    }

    private void UpdateColor(Color newColor)
    {
        if (_spriteRenderer != null) { _spriteRenderer.color = newColor; }

        if (_particleSystem != null)
        {
            var maunModule = _particleSystem.main;
            maunModule.startColor = new ParticleSystem.MinMaxGradient(newColor);
        }

        if (_uiImage != null) { _uiImage.color = newColor; }

        _color = newColor;
        if (!_colorUpdated) { _colorUpdated = true; }
    }

    private void UpdateGradient(Color startColor, Color endColor)
    {
        // colorKeys returns a copy, so the edited array only takes effect once it is passed back
        // through SetKeys.
        var colorKeys = _gradient.colorKeys;
        colorKeys[0].color = startColor;
        colorKeys[1].color = endColor;
        _gradient.SetKeys(colorKeys, _gradient.alphaKeys);

        if (_particleSystem != null)
        {
            var mainModule = _particleSystem.main;
            // Carries the module's current start-colour mode onto the new value, so a mode picked
            // in the inspector survives rebuilding the MinMaxGradient from the gradient.
            var gradientMode = mainModule.startColor.mode;

            mainModule.startColor = new ParticleSystem.MinMaxGradient(_gradient) { mode = gradientMode };
        }

        if (_trailRenderer != null)
        {
            _trailRenderer.colorGradient = _gradient;
        }

        _color = startColor;
        _color2 = endColor;
        if (!_gradientUpdated) { _gradientUpdated = true; }
    }
}
