/*
 * Reads commands from standard input, one per line, and plays them into the game until a quit
 * command, a quit request from the game or the end of input. Each input command is handed to Host,
 * and then frames run for SettleTime so the game has reacted before the next line is read. The
 * show and prefs commands only print and run no frames. Show builds a text snapshot from GameScene
 * and the boards. Board, Letter and Volume turn grids and mixer values into short strings.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

// The host's part: loads the main scene (or the scene named by the first argument) through the engine
// stand-in, runs frames, turns typed commands into input and prints what the game shows. The game's log
// lines are printed by the engine as they come.
internal static class Program
{
	/// <summary>
	/// Every simulated frame advances one sixtieth of a second.
	/// </summary>
	private const float FrameTime = 1f / 60f;
	/// <summary>
	/// Seconds of frames run after each input command.
	/// </summary>
	private const float SettleTime = 1f;

	private static int Main(string[] args)
	{
		// The scene is registered before it is loaded, and one frame runs before any input is
		// read.
		MainScene.Register();
		Host.LoadScene(args.Length > 0 ? args[0] : MainScene.Name);
		Host.Frame(FrameTime);

		string line;
		// End of input makes ReadLine return null, which ends the loop with exit code 0, the same
		// as the quit command.
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			// With a count of 2 the first word is the command and everything after it is one
			// argument, spaces included: "type hello world" gives "type" and "hello world". A
			// blank line splits into nothing and is skipped.
			var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
				continue;
			var argument = parts.Length > 1 ? parts[1].Trim() : "";
			switch (parts[0])
			{
				case "key":
					// The parse ignores case, so "key escape" matches KeyCode.Escape.
					Host.PressKey(Enum.Parse<KeyCode>(argument, true));
					Host.Run(SettleTime, FrameTime);
					break;
				case "swipe":
					Swipe(argument);
					Host.Run(SettleTime, FrameTime);
					break;
				case "click":
					if (!Host.Click(argument))
						Console.WriteLine($"nothing to click named {argument}");
					Host.Run(SettleTime, FrameTime);
					break;
				case "type":
					if (!Host.TypeText(argument))
						Console.WriteLine("no input field has the focus");
					Host.Run(SettleTime, FrameTime);
					break;
				case "screen":
					// "screen 800 600" sets a width of 800 and a height of 600.
					var size = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					Host.SetScreenSize(int.Parse(size[0]), int.Parse(size[1]));
					Host.Run(SettleTime, FrameTime);
					break;
				// "hold LeftArrow 0.5" keeps the key down through half a second of frames, then
				// releases it and settles.
				case "hold":
					var held = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					Host.SetKey(Enum.Parse<KeyCode>(held[0], true), true);
					// InvariantCulture makes "0.5" parse with a dot whatever the system locale is.
					Host.Run(float.Parse(held[1], System.Globalization.CultureInfo.InvariantCulture), FrameTime);
					Host.SetKey(Enum.Parse<KeyCode>(held[0], true), false);
					Host.Run(SettleTime, FrameTime);
					break;
				case "wheel":
					Host.SetScrollDelta(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
					Host.Run(SettleTime, FrameTime);
					break;
				case "turn":
					var turned = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					// The knob is found by its GameObject name, and its value is set directly
					// instead of through pointer input.
					var knobObject = GameObject.Find(turned[0]);
					var knob = knobObject != null ? knobObject.GetComponent<Klak.UI.Knob>() : null;
					if (knob == null)
						Console.WriteLine($"no knob named {turned[0]}");
					else
						knob.value = float.Parse(turned[1], System.Globalization.CultureInfo.InvariantCulture);
					Host.Run(SettleTime, FrameTime);
					break;
				case "wait":
					// Wait only advances time, with no input.
					Host.Run(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture), FrameTime);
					break;
				case "show":
					Console.Write(Show());
					break;
				case "prefs":
					Console.Write(Prefs());
					break;
				case "quit":
					// Quit returns at once without running any more frames.
					return 0;
				default:
					// Any unknown command prints the list of commands.
					Console.WriteLine("commands: key <KeyCode>, swipe <up|down|left|right>, click <name>, hold <KeyCode> <seconds>, wheel <delta>, turn <knob> <value>, type <text>, wait <seconds>, screen <width> <height>, show, prefs, quit");
					break;
			}
		}
		return 0;
	}

	/// <summary>Drags the pointer across the desk (from its centre on the screen) in the given direction.</summary>
	private static void Swipe(string direction)
	{
		// The swipe starts at the desk's centre projected onto the screen when there is a scene, a
		// desk and a main camera; otherwise it starts at the middle of the screen.
		var desk = GameScene.Instance != null ? GameScene.Instance.DeskController : null;
		Vector3 centre = desk != null && Camera.main != null
			? Camera.main.WorldToScreenPoint(desk.transform.position)
			: new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		// The drag covers a quarter of the screen height on either axis, for example 270 pixels on
		// a 1080-pixel-high screen.
		float length = Screen.height / 4f;
		Vector2 step;
		switch (direction)
		{
			case "up": step = new Vector2(0f, length); break;
			case "down": step = new Vector2(0f, -length); break;
			case "left": step = new Vector2(-length, 0f); break;
			case "right": step = new Vector2(length, 0f); break;
			default: Console.WriteLine("swipe up, down, left or right"); return;
		}
		var from = new Vector2(centre.x, centre.y);
		// Screen y grows upward, so "up" adds positive y. The drag lasts 0.3 seconds.
		Host.Drag(from, from + step, 0.3f);
	}

	/// <summary>The saved settings, one a line, as the prefs file holds them.</summary>
	private static string Prefs()
	{
		// When GAME_PREFS_FILE is unset or empty, prefs.json in the working directory is read.
		var path = Environment.GetEnvironmentVariable("GAME_PREFS_FILE");
		path = string.IsNullOrEmpty(path) ? "prefs.json" : path;
		if (!System.IO.File.Exists(path))
			return "no saved settings\n";
		var text = new StringBuilder();
		// The file is a JSON object of sections, each an object of entries. Only the entry names
		// are printed, so the section names do not appear.
		using (var document = System.Text.Json.JsonDocument.Parse(System.IO.File.ReadAllText(path)))
			foreach (var section in document.RootElement.EnumerateObject())
				foreach (var entry in section.Value.EnumerateObject())
					text.AppendLine($"{entry.Name} = {entry.Value}");
		return text.ToString();
	}

	/// <summary>
	/// The time line is always printed, and the terminal and prototype board lines only when those
	/// objects exist. Every line after them needs a GameScene.
	/// </summary>
	private static string Show()
	{
		var text = new StringBuilder();
		var scene = GameScene.Instance;
		text.AppendLine($"time {Time.time:F2}  timeScale {Time.timeScale}  frame rate {Application.targetFrameRate}  screen {Screen.width}x{Screen.height}");
		var terminal = UnityEngine.Object.FindObjectOfType<TerminalBehaviour>();
		if (terminal != null)
			text.AppendLine("terminal:" + terminal.OutputText.text.Replace("\n", "\n  "));
		var board = UnityEngine.Object.FindObjectOfType<Fentalia.DeskMatrix>();
		if (board != null)
			text.Append(Board(board));
		if (scene == null)
			return text.ToString();

		var levels = scene.LevelController;
		var level = levels.CurrentLevel;
		text.AppendLine($"progress {scene.GameProgress.Progress}  level {(level != null ? level.Number.ToString() : "-")}  score {scene.SettingsController.Score}");
		var rig = Camera.main != null ? Camera.main.transform.parent.parent : null;
		var cube = scene.transform.Find("Cube");
		var motion = cube.GetComponent<Klak.Motion.BrownianMotion>();
		text.AppendLine($"camera {scene.CameraController.CurrentPoint}  at {(rig != null ? rig.position.ToString() : "-")}  fov {(Camera.main != null ? Camera.main.fieldOfView : 0f):F1}  cube noise {motion.positionAmplitude} frequency {motion.positionFrequency} eyes {cube.GetComponent<Animator>().GetFloat("EyeSpeed")}");
		var sound = scene.SoundManager.Settings;
		var settings = scene.SettingsController;
		// The pitch is read from the first pitching mixer and falls back to 1 when the parameter
		// cannot be read.
		var pitch = sound.PitchingAudioMixers[0].GetFloat("Pitch", out var value) ? value : 1f;
		text.AppendLine($"settings sound {Volume(sound.SoundMixers[0])}  music {Volume(sound.MusicMixer)}  quality {QualitySettings.names[QualitySettings.GetQualityLevel()]}  language {I2.Loc.LocalizationManager.CurrentLanguageCode}  tiles {(settings.IsCleanTiles ? "clean" : "blind")}  sync {(scene.GameProgress.DontSync ? "off" : "on")}  skip dialogues {(settings.SkipAllDialogues ? "on" : "off")}  screen type {scene.UIScreenWatcher.ScreenType}  audio pitch {pitch}");
		var theme = scene.ThemeController;
		text.AppendLine($"look {(theme.SelectedTheme != null ? theme.GetCurrentState().name : "-")}  background {Camera.main.backgroundColor}  tile1 {theme.Tile1Material.color}  room state {scene.RoomController.StateNumber}  exploded pieces {scene.ExplodedPiecesRoot.childCount}");
		// Only the first LevelsCount() levels are listed, inactive ones included. Each shows the
		// first state that holds, in the order opened, opening, locked, otherwise closed.
		var doors = scene.LevelController.GetComponentsInChildren<Level>(true).Take(levels.LevelsCount())
			.Select(l => $"{l.Number}:{(l.IsOpened ? "opened" : l.IsOpening ? "opening" : l.IsLocked ? "locked" : "closed")}");
		text.AppendLine("doors " + string.Join(" ", doors));
		var ui = scene.UIManager.transform;
		// These are the names of the UIManager's direct children that are themselves active.
		var screens = Enumerable.Range(0, ui.childCount).Select(ui.GetChild).Where(t => t.gameObject.activeSelf).Select(t => t.name);
		text.AppendLine("screens " + string.Join(" ", screens));
		// The pieces each shown key slot of the HUD shows.
		var slots = scene.UIManager.KeysParent;
		// Each active slot prints the count of its active children, so "keys 2 0" means two slots,
		// showing two pieces and none.
		text.AppendLine("keys " + string.Join(" ", Enumerable.Range(0, slots.childCount).Select(slots.GetChild).Where(k => k.gameObject.activeSelf)
			.Select(k => Enumerable.Range(0, k.childCount).Count(i => k.GetChild(i).gameObject.activeSelf))));
		// Each of these screens, while active, prints its non-empty Text contents joined with " /
		// ".
		foreach (var name in new[] { "Explanation", "Tutorial", "Subtitles" })
		{
			var screen = ui.Find(name);
			if (screen != null && screen.gameObject.activeSelf)
				text.AppendLine(name.ToLowerInvariant() + " " + string.Join(" / ", screen.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text).Where(t => t != "")));
		}

		var tests = UnityEngine.Object.FindObjectOfType<TestButtonsController>();
		if (tests != null)
			text.AppendLine($"swipe knobs {tests.SwipeThresholdLabel.text} / {tests.SwipeSpeedLabel.text}");

		var desk = scene.DeskController;
		var label = "desk";
		if (desk == null || !desk.gameObject.activeInHierarchy)
		{
			// Away from the desk: the passing puzzle's board, while it is shown.
			var puzzle = levels.GetComponentInChildren<Puzzle>();
			desk = puzzle != null ? puzzle.GetComponent<DeskController>() : null;
			label = "puzzle";
		}
		if (desk != null && desk.gameObject.activeInHierarchy && desk.Cells != null)
		{
			// Only targets that are direct children of the desk count.
			var targets = desk.GetComponentsInChildren<PuzzleTarget>().Where(t => t.transform.parent == desk.transform).ToArray();
			text.AppendLine($"{label} {desk.Rows}x{desk.Cols}{(desk.IsPlaying ? " playing" : "")}{(desk.IsPaused ? " paused" : "")}");
			// Cells are stored row by row at row * Cols + col, so on a 3x4 desk row 1, column 2 is
			// cell 6.
			for (int row = 0; row < desk.Rows; row++)
			{
				text.Append("  ");
				for (int col = 0; col < desk.Cols; col++)
				{
					// A puzzle key shows `P`, an empty cell with a key's target the key's number.
					var cell = desk.Cells[row * desk.Cols + col];
					// A target is looked up only for an empty cell, and matched by an equal local
					// position.
					var target = cell.Tile == null ? targets.FirstOrDefault(t => t.transform.localPosition == cell.transform.localPosition) : null;
					// An Identifier of 3 prints '3'. A tile that is a puzzle element prints 'P'.
					text.Append(target != null ? (char)('0' + target.Identifier) : cell.Tile != null && cell.Tile.PuzzleElement != null ? 'P' : Letter(cell));
				}
				text.AppendLine();
			}
		}
		return text.ToString();
	}

	/// <summary>The prototype board: a letter per element's match group ('A' for 0), '.' an empty cell.</summary>
	private static string Board(Fentalia.DeskMatrix board)
	{
		// The playing and paused flags come from the BasicGameplay object found in the scene.
		var gameplay = UnityEngine.Object.FindObjectOfType<Fentalia.BasicGameplay>();
		var text = new StringBuilder($"board {board.Rows}x{board.Cols}{(gameplay.IsPlaying ? " playing" : "")}{(gameplay.IsPaused ? " paused" : "")}\n");
		for (int row = 0; row < board.Rows; row++)
		{
			text.Append("  ");
			for (int col = 0; col < board.Cols; col++)
				text.Append(board[row, col] != null ? (char)('A' + board[row, col].MatchGroup) : '.');
			text.AppendLine();
		}
		return text.ToString();
	}

	/// <summary>A mixer's volume switch: off when muted (-80 dB).</summary>
	private static string Volume(UnityEngine.Audio.AudioMixer mixer)
	{
		// A volume of -80 dB or lower reads as off. A mixer whose parameter cannot be read reads
		// as on.
		return mixer.GetFloat("Volume", out var volume) && volume <= -80f ? "off" : "on";
	}

	/// <summary>A tile's letter (lower case for a key part), else the cell's obstacle, else '.'.</summary>
	private static char Letter(Cell cell)
	{
		// A missing cell prints a space.
		if (cell == null)
			return ' ';
		var tile = cell.Tile;
		if (tile != null)
		{
			char letter = tile.Type switch
			{
				TileType.First => 'A',
				TileType.Second => 'B',
				TileType.Third => 'C',
				TileType.Stone => 'S',
				TileType.BarrierStone => 'X',
				TileType.VerticalStone => 'V',
				TileType.HorizontalStone => 'H',
				TileType.VerticalSubStone => 'v',
				TileType.HorizontalSubStone => 'h',
				TileType.PuzzlePiece => 'P',
				TileType.PhantomStone => 'F',
				TileType.LizardStone => 'L',
				_ => '?'
			};
			// A Special bonus lowers the letter, so a First tile with it prints 'a'. Letters that
			// are already lower case stay the same.
			return tile.Bonus == Bonus.Special ? char.ToLowerInvariant(letter) : letter;
		}
		// A cell without a tile shows its own type.
		return cell.Type switch
		{
			CellType.Trap => 't',
			CellType.Energy => 'e',
			CellType.PortalIn => 'i',
			CellType.PortalOut => 'o',
			CellType.Barrier => '#',
			_ => '.'
		};
	}
}
