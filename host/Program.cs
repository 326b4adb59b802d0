// `dotnet run --project host -- [--script FILE] [--scene NAME]`: boots the game in scene NAME (default PreShell) and runs the
// script's commands, or the commands read from standard input line by line.
using System;
using System.IO;

static class Program
{
	static int Main(string[] args)
	{
		string script = null, scene = "PreShell";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--script" && i + 1 < args.Length) script = args[++i];
			else if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
			else
			{
				Console.Error.WriteLine("usage: host [--script FILE] [--scene NAME]");
				return 2;
			}
		}
		if (script != null && !File.Exists(script))
		{
			Console.Error.WriteLine("no such script: " + script);
			return 2;
		}

		Game.Boot(scene);
		if (script != null)
		{
			Game.Run(File.ReadAllText(script));
		}
		else
		{
			string line;
			while ((line = Console.In.ReadLine()) != null) Game.Run(line);
		}
		return 0;
	}
}
