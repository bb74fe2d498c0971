/*
 * Runs a small text console. Input from the field (Enter through onSubmitHit, or the OK button) is
 * split on spaces, and the first word picks a handler from _commands. Each handler writes through
 * Print into a growing buffer shown in OutputText. Unknown words fall back to the help handler.
 * Commands read and write PlayerPrefs, reset settings through the scene's SettingsController, or
 * unload the "Terminal" scene. Listeners are added in Awake and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Linq;
using Fentalia;

public class TerminalBehaviour: MonoBehaviour
{
	/// <summary>
	/// A handler receives its own Command and the split words, where args[0] is the command name.
	/// </summary>
	private class Command
	{
		public readonly Action<Command, string[]> Action;
		public readonly string Description;

		public Command(Action<Command, string[]> action, string description = null)
		{
			Action = action;
			Description = description;
		}
	}

	/// <summary>
	/// Only spaces separate arguments, so tabs stay inside a word.
	/// </summary>
	private static readonly char[] ArgsSeparators = {' '};

	public EventSystem MyEventSystem;
	public InputFieldWithSubmit InputField;
	public Text OutputText;
	public Button OkButton;
	private Dictionary<string, Command> _commands;
	private readonly System.Text.StringBuilder _outputBuffer = new System.Text.StringBuilder();

	public void Awake()
	{
		// The terminal's own EventSystem is switched on only when no other one is current.
		if (EventSystem.current == null)
		{
			MyEventSystem.gameObject.SetActive(true);
		}
		InputField.onSubmitHit.AddListener(InputField_OnSubmitHit);
		OkButton.onClick.AddListener(OkButton_OnClick);

		RegisterCommandHandlers();
	}

	public void OnDestroy()
	{
		InputField.onSubmitHit.RemoveListener(InputField_OnSubmitHit);
		OkButton.onClick.RemoveListener(OkButton_OnClick);
	}

	private void InputField_OnSubmitHit(string text)
	{
		ExecuteCommand(text);
	}

	private void OkButton_OnClick()
	{
		ExecuteCommand(InputField.text);
	}

	private void ExecuteCommand(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return;
		}

		// Empty entries are dropped, so "  prefint  a  5" gives ["prefint", "a", "5"], and an
		// input of only spaces gives none.
		string[] args = text.Split(ArgsSeparators, StringSplitOptions.RemoveEmptyEntries);

		if (args.Length == 0)
		{
			return;
		}

		Command handler;
		// The lookup is case-sensitive, so "Help" is unknown and reaches the help handler through
		// the fallback.
		if (_commands.TryGetValue(args[0], out handler))
		{
			handler.Action(handler, args);
		}
		else
		{
			handler = _commands["help"];
			handler.Action(handler, args);
		}
	}

	private void RegisterCommandHandlers()
	{
		_commands = new Dictionary<string, Command>
		{
			{"help", new Command(ExecuteHelp, "show commands list")},
			{"exit", new Command(ExecuteExit, "close this terminal")},
			{"prefint", new Command(ExecutePrefInt, "get or set integer player preference")},
			{"preffloat", new Command(ExecutePrefFloat, "get or set float player preference")},
			{"prefstring", new Command(ExecutePrefString, "get or set string player preference")},
			{ "reset", new Command(ExecuteReset, "reset all preferences") },
		};
	}

	private void ExecuteHelp(Command command, string[] args)
	{
		var names = _commands.Keys.ToArray();
		Array.Sort(names);
		foreach (var name in names)
		{
			var commandInfo = _commands[name];
			if (string.IsNullOrEmpty(commandInfo.Description))
			{
				Print(name);
			}
			else
			{
				Print("{0}: {1}", name, commandInfo.Description);
			}
		}
	}

	private void ExecuteExit(Command command, string[] args)
	{
		// The unload runs in a chained coroutine that first waits for the end of the current
		// frame.
		CoroutineTools.StartChainedCoroutine(
			this,
			CoroutineTools.Do(new WaitForEndOfFrame()),
			CoroutineTools.Do(() => SceneManager.UnloadScene("Terminal")));
	}

	private void ExecutePrefInt(Command command, string[] args)
	{
		// Word counts: one prints usage, two reads the key, three sets it, and more is rejected.
		// For example, "prefint volume 5" stores 5 under "volume" and saves.
		if (args.Length <= 1)
		{
			Print("{0} <key> [int value]", args[0]);
			return;
		}
		if (args.Length > 3)
		{
			Print("{0} accepts one integer argument", args[1]);
			return;
		}
		if (args.Length == 2)
		{
			if (!PlayerPrefs.HasKey(args[1]))
			{
				Print("{0} does not exist", args[1]);
				return;
			}
			Print("{0} = {1}", args[1], PlayerPrefs.GetInt(args[1]));
			return;
		}
		int value;
		// A value that fails to parse leaves the preference unchanged.
		if (!int.TryParse(args[2], out value))
		{
			Print("{0} accepts one integer argument", args[1]);
			return;
		}
		PlayerPrefs.SetInt(args[1], value);
		PlayerPrefs.Save();
		Print("{0} = {1}", args[1], value);
	}

	private void ExecutePrefFloat(Command command, string[] args)
	{
		if (args.Length <= 1)
		{
			Print("{0} <key> [float value]", args[0]);
			return;
		}
		if (args.Length > 3)
		{
			Print("{0} accepts one float argument", args[1]);
			return;
		}
		if (args.Length == 2)
		{
			if (!PlayerPrefs.HasKey(args[1]))
			{
				Print("{0} does not exist", args[1]);
				return;
			}
			Print("{0} = {1}", args[1], PlayerPrefs.GetFloat(args[1]));
			return;
		}
		float value;
		// float.TryParse uses the current culture, so the accepted decimal separator depends on
		// it.
		if (!float.TryParse(args[2], out value))
		{
			Print("{0} accepts one float argument", args[1]);
			return;
		}
		PlayerPrefs.SetFloat(args[1], value);
		PlayerPrefs.Save();
		Print("{0} = {1}", args[1], value);
	}

	private void ExecutePrefString(Command command, string[] args)
	{
		if (args.Length <= 1)
		{
			Print("{0} <key> [string value]", args[0]);
			return;
		}
		if (args.Length > 3)
		{
			Print("{0} accepts one string argument", args[1]);
			return;
		}
		if (args.Length == 2)
		{
			if (!PlayerPrefs.HasKey(args[1]))
			{
				Print("{0} does not exist", args[1]);
				return;
			}
			Print("{0} = {1}", args[1], PlayerPrefs.GetString(args[1]));
			return;
		}
		// Values cannot contain spaces, because such input splits into more than three words and
		// is rejected above.
		PlayerPrefs.SetString(args[1], args[2]);
		PlayerPrefs.Save();
		Print("{0} = {1}", args[1], args[2]);
	}

	private void ExecuteReset(Command command, string[] args)
	{
		SceneSingleton<GameScene>.Instance.SettingsController.Reset();
		Print("preferences reset is completed");
	}

	/// <summary>
	/// True only when exactly count words follow the command name; for example, count 2 needs three
	/// words in total.
	/// </summary>
	private bool CheckArgumentsCount(string[] args, int count)
	{
		if (args.Length != count + 1)
		{
			Print("{0} received invalid arguments count, it expects {1} argumrnts", args[0], count);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Accepts whatever bool.TryParse takes, plus "yes"/"no" in any case and the integers 0 and 1;
	/// other integers such as 2 fall through to the error.
	/// </summary>
	private bool GetBoolArgument(string[] args, int index, out bool arg)
	{
		if (bool.TryParse(args[index], out arg))
		{
			return true;
		}
		if (args[index].Equals("yes", StringComparison.InvariantCultureIgnoreCase))
		{
			arg = true;
			return true;
		}
		if (args[index].Equals("no", StringComparison.InvariantCultureIgnoreCase))
		{
			arg = false;
			return true;
		}
		int intArg;
		if (int.TryParse(args[index], out intArg))
		{
			if (intArg == 0)
			{
				arg = false;
				return true;
			}
			if (intArg == 1)
			{
				arg = true;
				return true;
			}
		}
		Print("{0} expects bool (true, false, yes, no, 0, 1 allowed) as {1} argument", args[0], ToOrdinalString(index));
		return false;
	}

	/// <summary>
	/// Each call starts a new line before its text, so the output begins with a blank line, and the
	/// whole buffer is reassigned every time.
	/// </summary>
	private void Print(string text)
	{
		_outputBuffer.AppendLine();
		_outputBuffer.Append(text);
		OutputText.text = _outputBuffer.ToString();
	}

	private void Print(string format, params object[] args)
	{
		_outputBuffer.AppendLine();
		_outputBuffer.AppendFormat(format, args);
		OutputText.text = _outputBuffer.ToString();
	}

	/// <summary>
	/// The tens check makes 11, 12, 13 and 112 end in "th", while 21 gives "21st" and 2 gives
	/// "2nd".
	/// </summary>
	private static string ToOrdinalString(int number)
	{
		if (((number/10) % 10) == 1)
			return number + "th";

		switch ((number % 10))
		{
			case 1: return number + "st";
			case 2: return number + "nd";
			case 3: return number + "rd";
			default: return number + "th";
		}
	}
}
