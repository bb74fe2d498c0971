/*
 * Sets the alpha of a Text and an Image on the same object, either of which may be missing. Both
 * are looked up lazily, so SetAlpha also works when called before Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fentalia
{
	public class AlphaSetter : MonoBehaviour
	{
		private Text	_text;
		private Image	_image;
		private bool	_isInit;

		private void Awake()
		{
			if (!_isInit)
				Init();
		}
			

		private void Init()
		{
			_text = GetComponent<Text>();
			_image = GetComponent<Image>();
			_isInit = true;
		}


		public void SetAlpha(float alpha)
		{
			// The same flag check as Awake, so the component lookups run once, whichever of the
			// two comes first.
			if (!_isInit)
				Init();

			if (_text)
				_text.color = _text.color.SetAlpha(alpha);

			if (_image)
				_image.color = _image.color.SetAlpha(alpha);
		}
	}
}
