/*
 * CommonUrlOpener ignores specialUrl and opens url directly, and the factory always returns it,
 * ignoring its MonoBehaviour argument.
 */
using UnityEngine;

namespace Fentalia
{
    public class CommonUrlOpener : IUrlOpener
    {
        public void OpenUrl(string url, string specialUrl)
        {
            Application.OpenURL(url);
        }
    }

    public class UrlOpenerFactory
    {
        public static IUrlOpener Create(MonoBehaviour monoBehaviour)
        {
            return new CommonUrlOpener();
        }
    }
}
