using System.Collections.Generic;
using UnityEngine;


// Base class that has virtual methods. All console commands extend this class.
[System.Serializable]
public class BaseCommand
{
	// Returns the name of the console command.
	public virtual string getName()
	{ return string.Empty; }

	// Returns the help text of the console command.
	public virtual string getHelp()
	{ return string.Empty; }

	// This will be called when console command is excuted from console window.
	public virtual bool runScript(List<string> arguments)
	{ return false; }
}
