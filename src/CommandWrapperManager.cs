/*
 * Parses a space-separated command line and hands it to the registered commands whose name equals
 * the first word. Each matching command's runScript receives the full argument list, including the
 * name at index 0. The singleton instance builds the command list once, in its constructor, with
 * five commands in a fixed order. parseCommandLine returns true as soon as one matching command
 * reports success, and false for empty input or when no match succeeds.
 */
using System.Collections.Generic;

class CommandWrapperManager
{
    /// <summary>
    /// The nested holder's static field creates the single manager when the holder type is first
    /// used through Instance.
    /// </summary>
    private class CommandWrapperManagerCreator
    {
        private static readonly CommandWrapperManager instance = new CommandWrapperManager();
        public static CommandWrapperManager Instance { get { return instance; } }
    }

    public static CommandWrapperManager Instance
    { get { return CommandWrapperManagerCreator.Instance; } }
    

	List<BaseCommand> m_commandList;   

	public CommandWrapperManager ()
    {    
    	if (m_commandList == null)
    	{
			m_commandList = new List<BaseCommand>();    	
    	}
		
		m_commandList.Add(new GUICommand());
		m_commandList.Add(new TutorialCommand());
		m_commandList.Add(new CameraCommand());
		m_commandList.Add(new PointersCommand());
		m_commandList.Add(new SelectFactionCommand());
	}

	public bool parseCommandLine(string command)
	{
		// An empty string skips parsing and returns false.
		if (command.Length > 0)
		{
			if (m_commandList != null)
			{ 
				List<string> arguments = new List<string>();
				string logLine = string.Empty;
				string currentArgument = string.Empty;								
				// Splits on single spaces with no trimming, so "a  b" produces an empty argument
				// between them. logLine only builds a log line, with each space position marked,
				// e.g. "gui -3- hideall><".
				for (int i=0;i<command.Length;i++)
				{
					if (command[i] == ' ') 
					{ 
						arguments.Add(currentArgument); 
						logLine += currentArgument+" -"+i+"- ";
						currentArgument = string.Empty;
					}
					else
					{
						currentArgument+= command[i];
					}
				}
				arguments.Add(currentArgument);
				logLine = logLine+currentArgument+"><";
				Log.Simple("parseCommandLine Command: <"+logLine+">");
				// A matching command that returns false does not end the loop, so a later command
				// with the same name would still be tried.
				foreach (BaseCommand bc in m_commandList)
				{
					if (arguments.Count > 0 && bc.getName() == arguments[0])
					{
						Log.Simple("runScript Command: "+bc.getName()+ " help:"+bc.getHelp());
						
						if(bc.runScript(arguments))
						{
							Log.Simple("Script Command complete "+ bc.getName());
							return true;
						}
						
					}
				}
			}
		}	
		return false;
    }
}
