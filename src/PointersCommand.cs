/*
 * Implements the "pointer" command, which places tutorial pointers. Arrow and hand pointers are
 * positioned on screen through PointerManager. Arrows above buildings are driven through each
 * building's ShowArrow and HideArrow. Every recognised action returns true, even if its target is
 * absent. A missing or unknown action returns false.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PointersCommand : BaseCommand
{
	public PointersCommand ()
	{
	}

	public override string getName() { return "pointer"; }
	public override string getHelp() { return "pointer arguments"; }

	/// <summary>
	/// Executes the script.
	/// pointer arrow 2d (0.0, 1.0) (0.0, 1.0) - x, y  pointer arrow 2d 1 1 0 0
	/// pointer hand 2d (0.0, 1.0) (0.0, 1.0) - x, y  pointer hand 2d 1 1 0 0
	/// pointer hideall - hide all pointer
	/// </summary>
	/// <param name="arguments">Arguments.</param>
	public override bool runScript (List<string> arguments)
	{
		if (arguments.Count > 1)
		{
			if (arguments[1] == "arrow") 
			{
				Log.Simple("pointer arrow");
				// The 2d form needs seven words, as in "pointer arrow 2d 1 1 0 0", which gives
				// Count 7. With fewer words nothing happens. float.Parse uses the current culture,
				// so the decimal separator depends on the device locale.
				if (arguments.Count > 6 && arguments[2] == "2d")
				{	
					float sizeX = float.Parse(arguments[3]);
					float sizeY = float.Parse(arguments[4]);
					float offsetX = float.Parse(arguments[5]);
					float offsetY = float.Parse(arguments[6]);
					if (PointerManager.Instance != null)
					{
						PointerManager.Instance.Pointer2d(sizeX, sizeY, offsetX, offsetY);
					}
				}
				return true;
			}
			if (arguments[1] == "hand") 
			{
				Log.Simple("pointer hand");
				if (arguments.Count > 6 && arguments[2] == "2d")
				{	
					float sizeX = float.Parse(arguments[3]);
					float sizeY = float.Parse(arguments[4]);
					float offsetX = float.Parse(arguments[5]);
					float offsetY = float.Parse(arguments[6]);
					if (PointerManager.Instance != null)
					{
						// The size values are scaled to pixels, with one pixel taken off each
						// screen dimension. sizeY is scaled by the width and sizeX by the height,
						// and they reach Hand2d in that swapped order. On a 1920x1080 screen,
						// "pointer hand 2d 0.5 0.25 0 0" gives sizeY 0.25*1919=479.75 and sizeX
						// 0.5*1079=539.5. That calls Hand2d(479.75, 539.5, 0, 0). The offsets pass
						// through unscaled.
						float widthScreen  = Screen.width-1;
						float heightScreen = Screen.height-1;
						sizeY  = sizeY *widthScreen;
						sizeX  = sizeX *heightScreen;
						PointerManager.Instance.Hand2d(sizeY, sizeX, offsetX, offsetY);
					}
				}
				return true;
			}
			if (arguments[1] == "hideall") 
			{
				Log.Simple("pointer hideall");
				if (PointerManager.Instance != null)
				{
					PointerManager.Instance.HideAll();
				}
				return true;
			}
			if (arguments[1] == "barracks") 
			{
                System.Collections.Generic.List<Building> buildings;
                // TryGetValue leaves buildings null when no barracks are registered. Only the
                // first registered barracks gets the arrow, and the camera moves to it.
                SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.Barracks, out buildings);
	            if (buildings != null && buildings.Count > 0)
	            {
		            var barrack = (Barracks)buildings[0];
		            barrack.isShouldBeenDisplayedPointer = true;
		            barrack.ShowArrow();
			        CameraManager.Instance.LookAtBuilding(barrack.transform);
	            }
				return true;
			}
			if (arguments[1] == "hidebarracks")
			{
                System.Collections.Generic.List<Building> buildings;
	            SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.Barracks, out buildings);
	            if (buildings != null && buildings.Count > 0)
	            {
		            var barrack = (Barracks)buildings[0];
		            // Clearing the flag together with HideArrow undoes both parts of the
		            // "barracks" action.
		            barrack.isShouldBeenDisplayedPointer = false;
					barrack.HideArrow();
	            }
				return true;
			}
			if (arguments[1] == "goldmine")
			{
				SelectGoldMine();
				return true;
			}
			if (arguments[1] == "hidegoldmine")
			{
				UnselectGoldMine();
				return true;
			}
			if (arguments[1] == "oil")
			{
				SelectOil();
				return true;
			}
			if (arguments[1] == "hideoil")
			{
				UnselectOil();
				return true;
			}
			if (arguments[1] == "cannon")
			{
				SelectCannon();
				return true;
			}
			if (arguments[1] == "hidecannon")
			{
				UnselectCannon();
				return true;
			}
			if (arguments[1] == "training")
			{
				SelectTraning();
				return true;
			}
			if (arguments[1] == "hidetraining")
			{
				UnselectTraning();
				return true;
			}
			if (arguments[1] == "camp")
			{ SelectCamp();	return true; }
			if (arguments[1] == "hidecamp") 
			{ UnselectCamp(); return true; }
			
		}
		return false;
	}

	/// <summary>
	/// The gold mine arrow is skipped when Mine.Gold is null.
	/// </summary>
	private void SelectGoldMine()
	{
		if(Mine.Gold != null)
			Mine.Gold.ShowArrow();
	}

	private void UnselectGoldMine()
	{
		if(Mine.Gold != null)
			Mine.Gold.HideArrow();
	}

	private void SelectOil()
	{
		Mine.Oil.ShowArrow();
	}

	private void UnselectOil()
	{
		Mine.Oil.HideArrow();
	}

	private void SelectCannon()
	{
		CannonTower.I.ShowArrow();
	}

	private void UnselectCannon()
	{
		CannonTower.I.HideArrow();
	}
	
	private void SelectTraning()
	{
		Barracks.Instance.ShowArrow();
	}

	private void UnselectTraning()
	{
		Barracks.Instance.HideArrow();
	}

	private void SelectCamp()			{ 	Camp.I.ShowArrow();		}
	private void UnselectCamp() 		{ 	Camp.I.HideArrow();		}
}
