using System;
using UnityEngine;
using UnityEngine.UI;

namespace Fentalia
{
	/// <summary>
	/// Shows a text on this object's Text symbol by symbol, one every SecPerSymbol seconds, or
	/// hides it symbol by symbol from the front when fading out. SymbolStartedFading is raised
	/// before each symbol changes; a handler may Pause there, and Continue changes that symbol
	/// next.
	/// </summary>
	public class TextFade : MonoBehaviour
	{
		[SerializeField]
		private float _secPerSymbol = 0.05f;

		public event Action<string, int> SymbolStartedFading;

		private Text _text;
		private string _fadingText;
		private bool _isFadeOut;
		private Action _onComplete;
		private int _symbolNumber;
		private bool _isSymbolAnnounced;
		private bool _isRunning;
		private bool _isPaused;
		private float _time;

		public float SecPerSymbol { get { return _secPerSymbol; } }

		public void Fade(string text, bool isFadeOut, Action onComplete)
		{
			_fadingText = text;
			_isFadeOut = isFadeOut;
			_onComplete = onComplete;
			_symbolNumber = 0;
			_isSymbolAnnounced = false;
			_isPaused = false;
			_time = 0f;
			_isRunning = true;
			ShowText();
		}

		public void Pause()
		{
			_isPaused = true;
		}

		public void Continue()
		{
			_isPaused = false;
		}

		private void Awake()
		{
			_text = GetComponent<Text>();
		}

		private void Update()
		{
			if (!_isRunning || _isPaused)
			{
				return;
			}
			_time += Time.deltaTime;
			while (_isRunning && !_isPaused && _time >= _secPerSymbol)
			{
				_time -= _secPerSymbol;
				Step();
			}
		}

		private void Step()
		{
			if (_symbolNumber < _fadingText.Length && !_isSymbolAnnounced)
			{
				_isSymbolAnnounced = true;
				if (SymbolStartedFading != null)
				{
					SymbolStartedFading(_fadingText, _symbolNumber);
				}
				if (_isPaused)
				{
					return;
				}
			}
			if (_symbolNumber < _fadingText.Length)
			{
				_symbolNumber++;
				_isSymbolAnnounced = false;
				ShowText();
			}
			if (_symbolNumber >= _fadingText.Length)
			{
				_isRunning = false;
				if (_onComplete != null)
				{
					_onComplete();
				}
			}
		}

		private void ShowText()
		{
			_text.text = _isFadeOut ? _fadingText.Substring(_symbolNumber) : _fadingText.Substring(0, _symbolNumber);
		}
	}
}
