using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The debug terminal's scene "Terminal": its input field (focused first), output text and OK button,
/// and its own event system, switched on only when no other runs. The terminal works over the game
/// (reset goes through the game's settings, exit unloads only the terminal), so opened alone it
/// brings the main scene in beneath it.
/// </summary>
public static partial class MainScene
{
	public const string TerminalName = "Terminal";

	private static void BuildTerminal()
	{
		if (GameScene.Instance == null)
			SceneManager.LoadScene(Name, LoadSceneMode.Additive);

		var root = new GameObject(TerminalName, typeof(RectTransform)).transform;
		// Drawn over the game's screens.
		root.gameObject.AddComponent<Canvas>().sortingOrder = 1;
		var events = UiAdd<EventSystem>(root, "EventSystem");
		events.gameObject.SetActive(false);
		var terminal = root.gameObject.AddComponent<TerminalBehaviour>();
		terminal.MyEventSystem = events;
		terminal.InputField = UiAdd<InputFieldWithSubmit>(root, "InputField");
		terminal.OutputText = UiAdd<Text>(root, "Output");
		terminal.OkButton = DebugButton(root, "OK", "OK", null);
		events.firstSelectedGameObject = terminal.InputField.gameObject;
	}
}
