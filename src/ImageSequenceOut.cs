/*
 * Saves camera frames as numbered PNG files, either as a continuous sequence or as single
 * screenshots. StartRecording fixes the game clock step, sizes the textures, creates the folder
 * and starts a loop coroutine. StopRecording resets the clock and ends that loop. Each capture
 * renders the camera into a shared render texture at the end of the frame, copies it to a
 * Texture2D and writes the PNG.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class ImageSequenceOut : MonoBehaviour
{
    [SerializeField] Camera _camera;
    [SerializeField] string _folder = "Capture";
    [SerializeField, Range(1, 60)] int _frameRate = 30;
    [SerializeField, Range(0, 4)] public int _superSampling = 1;
    [SerializeField] public bool _transparent;
    [SerializeField] public bool _recordOnStart;

    public string Folder { get => _folder; set => _folder = value; }
    public int frameRate { get => _frameRate; set => _frameRate = value; }

    public bool isRecording => _doCapturing != null;
    public int frameCount => _frameCount;

    public void StartRecording()
    {
        // Game time advances by exactly 1/_frameRate per frame whatever the real render speed, so
        // 30 gives 30 files per simulated second.
        Time.captureFramerate = _frameRate;
        _frameCount = 1;
        PrepareTexture();
        PreparePathPrefix();
        _doCapturing = DoCapturing();
        StartCoroutine(_doCapturing);
    }

    public void StopRecording()
    {
        Time.captureFramerate = 0;
        StopCoroutine(_doCapturing);
        _doCapturing = null;
    }

    public void TakeSingleScreenshot()
    {
        PrepareTexture();
        PreparePathPrefix();
        // Single shots use their own counter, so the first one is named with 0001 even while a
        // recording is running.
        var path = _pathPrefix + _singleFrameCount++.ToString("0000") + ".png";
        StartCoroutine(CaptureFrame(path));
    }

    private void Start()
    {
        if (_recordOnStart)
        {
            StartRecording();
        }
    }

    private void OnValidate()
    {
        if (_camera == null)
        {
            _camera = Camera.main;
        }
    }

    private int _frameCount;
    private int _singleFrameCount = 1;
    private string _pathPrefix;
    private RenderTexture _renderTexture;
    private Texture2D _texture2D;

    private int _width;
    private int _height;
    private Rect _source;

    private void PrepareTexture()
    {
        if (_camera == null)
        {
            _camera = Camera.main;
        }
        // Values 0 and 1 both give native size; 2 on a 1920x1080 camera renders 3840x2160.
        if (_superSampling > 1)
        {
            _width = _camera.pixelWidth * _superSampling;
            _height = _camera.pixelHeight * _superSampling;
        }
        else
        {
            _width = _camera.pixelWidth;
            _height = _camera.pixelHeight;
        }
        _source = new Rect(0, 0, _width, _height);

        // Transparent mode keeps alpha through ARGB32 so the PNG has a transparency channel.
        var depth = _transparent ? 32 : 24;
        var format = _transparent ? TextureFormat.ARGB32 : TextureFormat.RGB24;
        _renderTexture = new RenderTexture(_width, _height, depth);
        _texture2D = new Texture2D(_width, _height, format, false);
    }

    private void PreparePathPrefix()
    {
        if (!Directory.Exists(_folder))
        {
            Directory.CreateDirectory(_folder);
        }
        // The folder's own name is repeated as the file prefix, so "Capture" gives
        // Capture/Capture0001.png.
        _pathPrefix = Path.Combine(_folder, Path.GetFileName(_folder));
    }

    private IEnumerator _doCapturing;

    private IEnumerator DoCapturing()
    {
        while (true)
        {
            var path = _pathPrefix + _frameCount++.ToString("0000") + ".png";
            // Yielding the nested coroutine finishes writing this frame before the next number is
            // taken.
            yield return CaptureFrame(path);
        }
    }

    private IEnumerator CaptureFrame(string path)
    {
        yield return new WaitForEndOfFrame();
        _camera.targetTexture = _renderTexture;
        _camera.Render();

        RenderTexture.active = _renderTexture;
        _texture2D.ReadPixels(_source, 0, 0);
        _texture2D.Apply();

        // Clearing the target lets the camera draw to the screen again.
        _camera.targetTexture = null;
        RenderTexture.active = null;

        File.WriteAllBytes(path, _texture2D.EncodeToPNG());
    }
}
