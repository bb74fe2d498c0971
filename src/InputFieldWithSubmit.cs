/*
 * Extends the UI input field with onSubmitHit, which fires with the current text when Return or
 * keypad Enter is pressed while the field is focused. The field can optionally clear its text
 * afterwards. Key state is polled in OnGUI.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[AddComponentMenu("UI/Input Field With Submit", 32)]
public class InputFieldWithSubmit : InputField
{
	[SerializeField] public bool clearTextOnSubmit = true;
	[SerializeField] public SubmitEvent onSubmitHit = new SubmitEvent();
	private bool _isWaitingForLoosingFocus;

	public void OnGUI()
	{
		HandleSubmitHit();
	}

	/// <summary>
	/// OnGUI can run several times per frame while GetKeyDown stays true for that frame, so after
	/// one submit further hits are ignored until the field reports losing focus.
	/// </summary>
	private void HandleSubmitHit()
	{
		// Detect and handle deactivation of inputfield in this frame
		if (_isWaitingForLoosingFocus)
		{
			if (!isFocused)
			{
				_isWaitingForLoosingFocus = false;
			}
			return;
		}

		if (!isFocused)
		{
			return;
		}

		var hit = Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter);

		if (!hit)
		{
			return;
		}

		if (onSubmitHit != null)
		{
			onSubmitHit.Invoke(text);
		}

		if (clearTextOnSubmit)
		{
			// Clearing comes after the event, so listeners still receive the submitted text.
			text = string.Empty;
		}

		// Prepare for waiting to loose focus
		_isWaitingForLoosingFocus = true;
	}
}
