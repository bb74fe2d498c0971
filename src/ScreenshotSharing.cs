/*
 * Captures a screenshot, previews it in an image and passes its saved path to a platform sharing
 * provider, both for the social buttons and for the general share button. Awake creates the
 * provider. The path stays null until a capture coroutine finishes, and the share methods pass
 * whatever it holds at that moment.
 */
using System.Collections;
using Fentalia;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class ScreenshotSharing : MonoBehaviour 
{
  [SerializeField, FormerlySerializedAs("_squareToggle"), FormerlySerializedAs("_aspectButton")]
  private Toggle _aspectButton;
  
  [SerializeField]
  private RectTransform _shareButton;
  [SerializeField]
  private Image _image;
  [SerializeField]
  private AspectRatioFitter _aspectRatioFitter;
  
  private ISharingProvider _sharingProvider;
  private string _screenshotPath;


  public void CaptureButtonOnClick()
  {
    StartCoroutine(TakeScreenshot());
  }

  IEnumerator TakeScreenshot()
  {
    var screenshotData = new ScreenshotTaker.ScreenshotData();
    // Yielding on the taker's screenshot call waits for it to finish, so screenshotData is filled
    // before the lines below read it.
    yield return SceneSingleton<GameScene>.Instance.ScreenshotTaker.TakeScreenshot(_aspectButton.isOn, screenshotData);
    var rect = new Rect(0f, 0f, screenshotData.Texture.width, screenshotData.Texture.height);
    var pivot = _image.GetComponent<RectTransform>().pivot;
    _image.sprite = Sprite.Create(screenshotData.Texture, rect, pivot);
    // The cast to float avoids integer division; for example, 1080 by 1920 gives 0.5625 rather
    // than 0.
    _aspectRatioFitter.aspectRatio = screenshotData.Texture.width / (float)screenshotData.Texture.height;
    _screenshotPath = screenshotData.Path;
  }
  
  public void FacebookButtonOnClick()
  {
    var text = SceneSingleton<GameScene>.Instance.UIManager.UrlTools.GetSocialSharingText(true);
    
    _sharingProvider.ShareFacebook(text, null, _screenshotPath);
  }

  public void TwitterButtonOnClick()
  {
    var text = SceneSingleton<GameScene>.Instance.UIManager.UrlTools.GetSocialSharingText(false);
    
    _sharingProvider.ShareTwitter(text, null, _screenshotPath);
  }

  public void InstagramButtonOnClick()
  {
    _sharingProvider.ShareInstagram(null, null, _screenshotPath);
  }

  public void ShareButtonOnClick()
  {
    // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that order, so
    // indexes 0 and 2 are opposite corners, from which the screen rect is built.
    var corners = new Vector3[4];
    _shareButton.GetWorldCorners(corners);
    
    var bottomLeft = RectTransformUtility.WorldToScreenPoint(null, corners[0]);
    var topRight = RectTransformUtility.WorldToScreenPoint(null, corners[2]);

    var position = new Rect(bottomLeft.x, bottomLeft.y, topRight.x - bottomLeft.x, topRight.y - bottomLeft.y);
    
    _sharingProvider.ShareCommon(null, null, _screenshotPath, position);
  }

  void Awake()
  {
    _sharingProvider = SharingProviderFactory.Create();
  }
}
