using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Renders the main camera into a texture at the end of the frame and saves it as a PNG under
/// persistentDataPath.
/// </summary>
public class ScreenshotTaker : MonoBehaviour
{
	public class ScreenshotData
	{
		public Texture2D Texture;
		public string Path;
	}

	[SerializeField]
	private string _fileName = "Screenshot.png";

	/// <summary>
	/// Run it as a coroutine (or yield it from one); result is filled when it ends. A square shot is
	/// cut from the middle of the screen.
	/// </summary>
	public IEnumerator TakeScreenshot(bool isSquare, ScreenshotData result)
	{
		yield return new WaitForEndOfFrame();

		var camera = Camera.main;
		int width = Screen.width;
		int height = Screen.height;
		var renderTexture = new RenderTexture(width, height, 24);
		camera.targetTexture = renderTexture;
		camera.Render();
		RenderTexture.active = renderTexture;

		int size = Math.Min(width, height);
		var source = isSquare ? new Rect((width - size) / 2, (height - size) / 2, size, size) : new Rect(0, 0, width, height);
		var texture = new Texture2D((int)source.width, (int)source.height, TextureFormat.RGB24, false);
		texture.ReadPixels(source, 0, 0);
		texture.Apply();

		camera.targetTexture = null;
		RenderTexture.active = null;
		Destroy(renderTexture);

		var path = Path.Combine(Application.persistentDataPath, _fileName);
		var png = texture.EncodeToPNG();
		File.WriteAllBytes(path, png);
		Debug.Log("[file] " + path + " written (" + png.Length + " bytes)");

		result.Texture = texture;
		result.Path = path;
	}
}
