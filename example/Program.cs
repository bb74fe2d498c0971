using System;
using System.Linq;
using System.Text;
using UnityEngine;

// The host's part: loads the main scene (or the scene named by the first argument) through the engine
// stand-in, runs frames, turns typed commands into input and prints what the game shows. The game's log
// lines are printed by the engine as they come.
internal static class Program
{
	private const float FrameTime = 1f / 60f;
	private const float SettleTime = 1f;

	private static int Main(string[] args)
	{
		MainScene.Register();
		Host.LoadScene(args.Length > 0 ? args[0] : MainScene.Name);
		Host.Frame(FrameTime);

		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
				continue;
			var argument = parts.Length > 1 ? parts[1].Trim() : "";
			switch (parts[0])
			{
				case "key":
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
				case "wait":
					Host.Run(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture), FrameTime);
					break;
				case "show":
					Console.Write(Show());
					break;
				case "prefs":
					Console.Write(Prefs());
					break;
				case "quit":
					return 0;
				default:
					Console.WriteLine("commands: key <KeyCode>, swipe <up|down|left|right>, click <name>, wait <seconds>, show, prefs, quit");
					break;
			}
		}
		return 0;
	}

	/// <summary>Drags the pointer across the desk (from its centre on the screen) in the given direction.</summary>
	private static void Swipe(string direction)
	{
		var desk = GameScene.Instance != null ? GameScene.Instance.DeskController : null;
		Vector3 centre = desk != null && Camera.main != null
			? Camera.main.WorldToScreenPoint(desk.transform.position)
			: new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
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
		Host.Drag(from, from + step, 0.3f);
	}

	/// <summary>The saved settings, one a line, as the prefs file holds them.</summary>
	private static string Prefs()
	{
		var path = Environment.GetEnvironmentVariable("GAME_PREFS_FILE");
		path = string.IsNullOrEmpty(path) ? "prefs.json" : path;
		if (!System.IO.File.Exists(path))
			return "no saved settings\n";
		var text = new StringBuilder();
		using (var document = System.Text.Json.JsonDocument.Parse(System.IO.File.ReadAllText(path)))
			foreach (var section in document.RootElement.EnumerateObject())
				foreach (var entry in section.Value.EnumerateObject())
					text.AppendLine($"{entry.Name} = {entry.Value}");
		return text.ToString();
	}

	private static string Show()
	{
		var text = new StringBuilder();
		var scene = GameScene.Instance;
		text.AppendLine($"time {Time.time:F2}  timeScale {Time.timeScale}  frame rate {Application.targetFrameRate}  screen {Screen.width}x{Screen.height}");
		if (scene == null)
			return text.ToString();

		var levels = scene.LevelController;
		var level = levels.CurrentLevel;
		text.AppendLine($"progress {scene.GameProgress.Progress}  level {(level != null ? level.Number.ToString() : "-")}  score {scene.SettingsController.Score}");
		var rig = Camera.main != null ? Camera.main.transform.parent.parent : null;
		text.AppendLine($"camera {scene.CameraController.CurrentPoint}  at {(rig != null ? rig.position.ToString() : "-")}");
		var doors = scene.LevelController.GetComponentsInChildren<Level>(true).Take(levels.LevelsCount())
			.Select(l => $"{l.Number}:{(l.IsOpened ? "opened" : l.IsOpening ? "opening" : l.IsLocked ? "locked" : "closed")}");
		text.AppendLine("doors " + string.Join(" ", doors));
		var ui = scene.UIManager.transform;
		var screens = Enumerable.Range(0, ui.childCount).Select(ui.GetChild).Where(t => t.gameObject.activeSelf).Select(t => t.name);
		text.AppendLine("screens " + string.Join(" ", screens));

		var desk = scene.DeskController;
		if (desk != null && desk.gameObject.activeInHierarchy && desk.Cells != null)
		{
			text.AppendLine($"desk {desk.Rows}x{desk.Cols}{(desk.IsPlaying ? " playing" : "")}{(desk.IsPaused ? " paused" : "")}");
			for (int row = 0; row < desk.Rows; row++)
			{
				text.Append("  ");
				for (int col = 0; col < desk.Cols; col++)
					text.Append(Letter(desk.Cells[row * desk.Cols + col]));
				text.AppendLine();
			}
		}
		return text.ToString();
	}

	/// <summary>A tile's letter (lower case for a key part), else the cell's obstacle, else '.'.</summary>
	private static char Letter(Cell cell)
	{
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
			return tile.Bonus == Bonus.Special ? char.ToLowerInvariant(letter) : letter;
		}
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
