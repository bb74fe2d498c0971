using Fentalia;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The debug tools of the main scene: the test buttons screen under "UI" (swipe knobs, jumps to a
/// level, story, key or key piece, the puzzle hooks, capture and an animation test), shown only for
/// the developer (DalsazaActivator's saved flag), the test phrase behind its own saved flag, and
/// the PNG capture of the main camera.
/// </summary>
public static partial class MainScene
{
	private static void BuildDebug(GameScene scene, Transform root, Transform prefabs)
	{
		var debug = Node(root, "Debug");
		var panel = UiNode(root.Find("UI"), "TestButtons");
		panel.gameObject.SetActive(false);
		Set(debug.gameObject.AddComponent<DalsazaActivator>(), "_dalsaza", panel.gameObject);

		var tests = panel.gameObject.AddComponent<TestButtonsController>();
		tests.TestButtonPrefab = DebugButton(prefabs, "TestButton", "Test", null);
		tests.Buttons = UiAdd<GridLayoutGroup>(panel, "Buttons");
		tests.SwipeThresholdLabel = UiAdd<Text>(panel, "SwipeThresholdLabel");
		tests.SwipeSpeedLabel = UiAdd<Text>(panel, "SwipeSpeedLabel");
		// Each knob starts at the setting in use and sends its value to the setter, which writes the label.
		tests.SwipeThresholdKnob = DebugKnob(panel, "SwipeThresholdKnob", 1f, scene.GameplaySettings.SwipeThreshold, value => tests.SwipeThreshold = value);
		tests.SwipeSpeedKnob = DebugKnob(panel, "SwipeSpeedKnob", 50f, scene.GameplaySettings.SwipeFollowSpeed, value => tests.SwipeSpeed = value);
		var grid = tests.Buttons.transform;
		DebugButton(grid, "SwipeQuadOn", "Quad on", tests.SwipeQuadOn);
		DebugButton(grid, "SwipeQuadOff", "Quad off", tests.SwipeQuadOff);

		// A level jump per level the controller keeps (it drops the last Level child).
		var levels = scene.LevelController;
		var count = levels.GetComponentsInChildren<Level>(true).Length - 1;
		for (var n = 0; n < count; n++)
		{
			var number = n;
			DebugButton(grid, "SelectLevel" + n, "Level " + n, () => tests.SelectLevel(number));
			DebugButton(grid, "SelectLevelPuzzlePassed" + n, "Level " + n + " passed", () => tests.SelectLevelPuzzlePassed(number));
			DebugButton(grid, "SelectStory" + n, "Story " + n, () => tests.SelectStory(number));
		}
		DebugButton(grid, "SelectNextKey", "Next key", tests.SelectNextKey);
		DebugButton(grid, "SelectPreviousKey", "Previous key", tests.SelectPreviousKey);
		DebugButton(grid, "SelectNextKeyPiece", "Next piece", tests.SelectNextKeyPiece);
		DebugButton(grid, "SelectPreviousKeyPiece", "Previous piece", tests.SelectPreviousKeyPiece);
		DebugButton(grid, "SkipCurrentPassingPuzzleForTest", "Skip puzzle", levels.SkipCurrentPassingPuzzleForTest);
		DebugButton(grid, "ResetCurrentPassingPuzzle", "Reset puzzle", levels.ResetCurrentPassingPuzzle);
		DebugButton(grid, "TogglePuzzleBarrierButtons", "Toggle barriers", levels.TogglePuzzleBarrierButtons);
		DebugButton(grid, "SimulateTogglePuzzleBarrierButtons", "Simulate barriers", levels.SimulateTogglePuzzleBarrierButtons);

		var capture = debug.gameObject.AddComponent<ImageSequenceOut>();
		DebugButton(grid, "StartRecording", "Record", capture.StartRecording);
		DebugButton(grid, "StopRecording", "Stop", capture.StopRecording);
		DebugButton(grid, "TakeSingleScreenshot", "Screenshot", capture.TakeSingleScreenshot);

		// The tester plays the state its caption names on the next tile preview.
		var tester = DebugButton(grid, "AnimationTester", "RotateNextTile", null).gameObject.AddComponent<AnimationTester>();
		tester.Animator = Get<NextTileController>(scene.DeskController, "_nextTileController").GetComponent<Animator>();
		tester.GetComponent<Button>().onClick.AddListener(tester.Test);

		DebugPhrase(debug, root.GetComponentInChildren<Camera>(true).transform);
	}

	/// <summary>
	/// The test phrase in front of the camera: a letter a child, two falling pieces a letter; its
	/// parent is shown only while TestPhraseController's saved flag is on.
	/// </summary>
	private static void DebugPhrase(Transform debug, Transform camera)
	{
		var holder = Node(camera, "TestPhrase");
		holder.localPosition = new Vector3(0f, 0f, 2f);
		var text = Add<FracturedText>(holder, "Phrase");
		for (var i = 0; i < 4; i++)
		{
			var letter = Node(text.transform, "Letter" + i);
			letter.localPosition = new Vector3(0.2f * i - 0.3f, 0f, 0f);
			for (var k = 0; k < 2; k++)
			{
				var piece = Node(letter, "Piece" + k);
				piece.localPosition = new Vector3(0f, 0.05f * k, 0f);
				piece.gameObject.AddComponent<MeshRenderer>();
				piece.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			}
		}
		Set(text, "_explosionCharactersDelay", new RangeFloat(0f, 0.3f));
		Set(text, "_explosionPiecesDelay", new RangeFloat(0f, 0.2f));
		Set(text, "_pieceMass", new RangeFloat(1f, 1f));
		Set(text, "_forceImpulse", new RangeVector3 { Left = new Vector3(-1f, 1f, 0f), Right = new Vector3(1f, 3f, 0f) });
		Set(debug.gameObject.AddComponent<TestPhraseController>(), "_fracturedText", text);
	}

	private static Klak.UI.Knob DebugKnob(Transform parent, string name, float maxValue, float value, UnityAction<float> setter)
	{
		var knob = UiAdd<Klak.UI.Knob>(parent, name);
		knob.maxValue = maxValue;
		knob.value = value;
		knob.target = Output(knob.gameObject, setter);
		return knob;
	}

	private static Button DebugButton(Transform parent, string name, string caption, UnityAction action)
	{
		var button = action != null ? UiButton(parent, name, action) : UiAdd<Button>(parent, name);
		UiText(button.transform, "Text", caption);
		return button;
	}
}
