/*
 * Each time it is enabled, shows only the share buttons that the platform sharing provider reports
 * as available, creating a fresh provider for the check.
 */
using UnityEngine;

public class ScreenshotSharingUI : MonoBehaviour
{
  [SerializeField]
  private GameObject _facebookButton;
  [SerializeField]
  private GameObject _twitterButton;
  [SerializeField]
  private GameObject _instagramButton;
  [SerializeField]
  private GameObject _shareButton;


  void OnEnable()
  {
    var sharingProvider = Fentalia.SharingProviderFactory.Create();
    
    _facebookButton.SetActive(sharingProvider.HasFacebook);
    _twitterButton.SetActive(sharingProvider.HasTwitter);
    _instagramButton.SetActive(sharingProvider.HasInstagram);
    _shareButton.SetActive(sharingProvider.IsSupported);
  }
}
