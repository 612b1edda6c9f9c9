// Stands in for the in-game DebugConsole script: keeps the registered commands and the open flag; a command runs through Execute.
using System.Collections.Generic;

public static class DebugConsole
{
	/// <summary>A console command; args holds the typed words, the command name first.</summary>
	public delegate object DebugCommand(params string[] args);

	static readonly Dictionary<string, DebugCommand> commands = new Dictionary<string, DebugCommand>();

	public static bool IsOpen { get; set; }

	/// <summary>Registering a name again replaces its command.</summary>
	public static void RegisterCommand(string commandString, DebugCommand commandCallback)
	{
		commands[commandString] = commandCallback;
	}

	/// <summary>
	/// Runs a command as if "name arg1 arg2 ..." were typed: the command gets the name as args[0]
	/// followed by the arguments, and its answer is returned. Unknown names give null.
	/// </summary>
	public static object Execute(string name, params string[] args)
	{
		DebugCommand command;
		if (!commands.TryGetValue(name, out command))
		{
			return null;
		}
		string[] words = new string[args.Length + 1];
		words[0] = name;
		args.CopyTo(words, 1);
		return command(words);
	}
}
