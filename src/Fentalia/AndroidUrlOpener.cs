/*
 * Opens a link by first trying specialUrl, then opening url unless the app paused within one
 * second. OpenUrl goes straight to url when specialUrl is null or empty. A request that arrives
 * while the coroutine runs is dropped. OnApplicationPause sets the flag that the coroutine reads
 * after its wait.
 */
using System.Collections;
using UnityEngine;

namespace Fentalia
{
    public class AndroidUrlOpener : MonoBehaviour, IUrlOpener
    {
        private bool _isOpening;
        private bool _wasPaused;

        public static AndroidUrlOpener Create(MonoBehaviour monoBehaviour)
        {
            return monoBehaviour.gameObject.AddComponent<AndroidUrlOpener>();
        }

        public void OpenUrl(string url, string specialUrl)
        {
            if (string.IsNullOrEmpty(specialUrl))
            {
                Application.OpenURL(url);
            }
            else
            {
                if (!_isOpening)
                {
                    StartCoroutine(OpenUrlByTriz(url, specialUrl));
                }
            }
        }

        public IEnumerator OpenUrlByTriz(string url, string specialUrl)
        {
            _isOpening = true;
            _wasPaused = false;

            Application.OpenURL(specialUrl);

            // A pause during this wait leaves url unopened, and the flag is cleared.
            yield return new WaitForSeconds(1f);

            if (_wasPaused)
            {
                _wasPaused = false;
            }
            else
            {
                Application.OpenURL(url);
            }

            _isOpening = false;
        }

        private void OnApplicationPause()
        {
            _wasPaused = true;
        }
    }
}
