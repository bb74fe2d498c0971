/*
 * Opens external links from UI buttons: the website, shop, music and social pages, plus a language
 * feedback email. It also builds localized sharing text. Link opening goes through an opener
 * created in Awake, which receives a web URL and, for some targets, an app-scheme URL.
 */
using System;
using Fentalia;
using I2.Loc;
using UnityEngine;

public class UrlTools : MonoBehaviour
{
  private IUrlOpener _urlOpener;

  /// <summary>
  /// Serialized initializers are only defaults; values saved in the scene or prefab take
  /// precedence.
  /// </summary>
  [SerializeField] private string _contactEmail = "hello@studio.example";
  [SerializeField] private string _languagesSubjectTerm = "UI/Language Email Subject";

  [SerializeField] private string _instagramSpecial = "instagram://user?username=examplestudio";
  [SerializeField] private string _facebookSpecial = "fb://profile/100000000000000";
  [SerializeField] private string _twitterSpecial = "twitter://user?screen_name=examplestudio";
  [SerializeField] private string _vkSpecial = "vk://vk.com/examplestudio";
  [SerializeField] private string _vkShopSpecial = "vk://vk.com/market-10000000?w=product-10000000_1000000";
  [SerializeField] private string _fentaliaWebsite = "studio.example";

  [SerializeField] private string _shop = "https://www.etsy.com/listing/100000000";
  [SerializeField] private string _vkShop = "http://vk.com/market-10000000?w=product-10000000_1000000";
  [SerializeField] private string _music = "https://fanlink.to/examplemusic";
  [SerializeField] private string _appleMusic = "https://geo.itunes.apple.com/us/album/example-soundtrack/id1000000000?mt=1&app=music";
  [SerializeField] private string _instagram = "http://instagram.com/examplestudio";
  [SerializeField] private string _facebook = "http://facebook.com/examplestudio";
  [SerializeField] private string _twitter = "http://twitter.com/examplestudio";
  [SerializeField] private string _vk = "http://vk.com/examplestudio";
  [SerializeField] private string _appStoreAppNameTerm = "App Store/App Name (50)";
  [SerializeField] private string _appStoreSubtitleTerm = "App Store/Subtitle (30)";
  [SerializeField] private string _kenshoWebsite = "kensho.studio.example";
  [SerializeField] private string _fentaliaFacebookId = "@examplestudio";
  [SerializeField] private string _kenshoHashtag = "#kenshogame";

  private void Awake()
  {
    _urlOpener = UrlOpenerFactory.Create(this);
  }

  /// <summary>
  /// specialUrl stays null for targets with no app-scheme link; how the two addresses are used is
  /// up to the opener.
  /// </summary>
  public void OpenURL(string url, string specialUrl = null)
  {
    _urlOpener.OpenUrl(url, specialUrl);
  }

  public void OpenFentaliaWebsite()
  {
    OpenURL(_fentaliaWebsite);
  }

  public void OpenShop()
  {
    // Language code "ru" selects the alternative shop and its app-scheme link; every other
    // language opens the default shop.
    if (LocalizationManager.CurrentLanguageCode == "ru")
    {
      OpenURL(_vkShop, _vkShopSpecial);
    }
    else
    {
      OpenURL(_shop);
    }
  }

  public void OpenMusic()
  {
    OpenURL(_music);
  }

  public void OpenInstagram()
  {
    OpenURL(_instagram, _instagramSpecial);
  }

  public void OpenTwitter()
  {
    OpenURL(_twitter, _twitterSpecial);
  }

  public void OpenFacebook()
  {
    OpenURL(_facebook, _facebookSpecial);
  }

  public void OpenVk()
  {
    OpenURL(_vk, _vkSpecial);
  }

  public void WriteLanguagesEmail()
  {
    string subject = EscapeURL(LocalizationManager.GetTermTranslation(_languagesSubjectTerm));
    // Opens through Application.OpenURL directly rather than through the opener, with the
    // localized subject escaped.
    Application.OpenURL("mailto:" + _contactEmail + "?subject=" + subject);
  }

  public string GetSocialSharingText(bool isFacebook)
  {
    // The result reads as name, a dash, subtitle, then website or id, then hashtag. The Facebook
    // variant puts the page id where the website goes.
    return
      LocalizationManager.GetTermTranslation(_appStoreAppNameTerm) + " — " +
      LocalizationManager.GetTermTranslation(_appStoreSubtitleTerm) + " " +
      (isFacebook ? _fentaliaFacebookId : _kenshoWebsite) + " " +
      _kenshoHashtag;
  }

  private string EscapeURL(string url)
  {
    return WWW.EscapeURL(url).Replace("+", "%20");
  }
}
