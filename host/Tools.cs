// The tools part: the village's button to the level editor, the debug keys' helper, and what the
// editor scene's GUI reads besides what OtherScenes.EditorScene places.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void ToolWindows(WindowsManager windows, string scene)
		{
			if (scene == "GameScene")
			{
				Add<EditorButton>("EditorButton", windows.transform);
				// The S key's clan search (TmpButtonsPusher.Update).
				Add<TmpButtonsPusher>("TmpButtonsPusher");
			}
		}
	}
}
