/*
 * Implements the "gui" command, which hides and shows HUD objects, toggles the chat panel, and
 * opens or closes shop, name, training and tutorial windows. arguments[1] selects the action. Each
 * recognised action returns true, even when its target is missing. A missing or unknown action
 * returns false. m_hidenGameObject records what hideall and hide deactivated so that showall and
 * show can turn it back on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUICommand : BaseCommand
{

	/// <summary>
	/// Entries are removed only when hideall clears the list. show does not remove entries, so
	/// hiding an object again after showing it lists it twice; showall's activeSelf check makes
	/// repeats harmless.
	/// </summary>
	List<GameObject> m_hidenGameObject = new List<GameObject>();
	
	public GUICommand ()
	{
	}

	public override string getName() { return "gui"; }
	public override string getHelp() { return "gui arguments"; }

	/// <summary>
	/// Deactivates and records each direct child of hud whose name is not on the keep list. Deeper
	/// descendants are not visited; they become invisible only because their parent is inactive.
	/// </summary>
	public void AddObjectToHide(Transform hud)
	{
		foreach( Transform child in hud )
		{
			if (!child.name.Equals("XPSlider") &&
				!child.name.Equals("XPSlider_RTL") &&
				!child.name.Equals("GoldSlider") &&
				!child.name.Equals("GoldSlider_RTL") &&
				!child.name.Equals("OilSlider") &&
				!child.name.Equals("OilSlider_RTL") &&
				!child.name.Equals("Gems") && 
				!child.name.Equals("Gems_RTL") &&
				!child.name.Equals("TopCenter") && 
				!child.name.Equals("Right") && 
				!child.name.Equals("Left"))
			{
				m_hidenGameObject.Add(child.gameObject);
				child.gameObject.SetActive(false);
			}
		}	
	}
	
	/// <summary>
	/// Executes the script.
	/// gui hideall - hide every thing
	/// gui showall - show every thing
	/// </summary>
	/// <param name="arguments">Arguments.</param>
	public override bool runScript (List<string> arguments)
	{
		if (arguments.Count > 1)
		{
			if (arguments[1] == "hideall") 
			{
				// Clearing first means a later showall restores only what this hideall hid.
				// Objects recorded by earlier hide calls are forgotten and stay hidden.
				m_hidenGameObject.Clear();
				Log.Simple("GUICommand Run hideall");
				// GameObject.Find returns only active objects, so a panel that is already inactive
				// is skipped.
				GameObject hud = GameObject.Find("TopCenter");
				if (hud != null)
				{
					AddObjectToHide(hud.transform);
				}
				hud = GameObject.Find("Right");
				if (hud != null)
				{
					AddObjectToHide(hud.transform);
				}
				hud = GameObject.Find("Left");
				if (hud != null)
				{
					AddObjectToHide(hud.transform);
				}
				return true;
			}
			if (arguments[1] == "showall") 
			{
				Log.Simple("GUICommand Run showall");
				foreach(GameObject go in m_hidenGameObject)
				{
					if (!go.gameObject.activeSelf)
					{
						go.gameObject.SetActive(true);
					}
				}
				return true;
			}
			if (arguments[1] == "hidechat") 
			{
				Log.Simple("GUICommand Run hidebottom");
				if (WindowsManager.findInstance != null)				
				{
					WindowsManager.findInstance.HideBottomPanel();
				}
				return true;
			}
			if (arguments[1] == "showchat") 
			{
				Log.Simple("GUICommand Run hidebottom");
				WindowsManager.findInstance.ShowBottomPanel();
				return true;
			}
			if (arguments[1] == "hide") 
			{
				if (arguments.Count > 2)
				{
					Log.Simple("GUICommand Run hide");
					// The non-inactive overload of FindObjectsOfType returns active objects only.
					// Every one whose name equals arguments[2] exactly is hidden and recorded, so
					// several objects can match one name.
					RectTransform[] uiElements = UnityEngine.Object.FindObjectsOfType(typeof(RectTransform)) as RectTransform[];
					string nameitem = string.Empty;
					if (arguments.Count > 2) nameitem = arguments[2];
					foreach (RectTransform ui in uiElements)
					{
						if (ui.gameObject.name == nameitem && ui.gameObject.activeSelf)
						{
							m_hidenGameObject.Add(ui.gameObject);
							ui.gameObject.SetActive(false);
						} 
					}
				}
				return true;
			}
			if (arguments[1] == "show") 
			{
				Log.Simple("GUICommand Run show");
				string nameitem = string.Empty;
				if (arguments.Count > 2) nameitem = arguments[2];
				// Reactivates each recorded object whose name matches, together with its direct
				// children. Without a third argument the name is empty, so only objects with an
				// empty name would match.
				foreach(GameObject go in m_hidenGameObject)
				{
					if (go.gameObject.name == nameitem)
					{
						go.gameObject.SetActive(true);
						foreach( Transform child in go.transform )
						{
							child.gameObject.SetActive(true);
						}
					}
				}
				return true;
			}
			if (arguments[1] == "get")
			{
				Log.Simple("GUICommand Run get");
				GameObject[] uiElements = UnityEngine.Object.FindObjectsOfType<GameObject>();
				foreach (GameObject ui in uiElements)
				{
					if (!ui.activeSelf)
					{
						Log.Simple(ui.name);
					}
				}
				return true;
			}
			if (arguments[1] == "open")
			{
				Log.Simple("GUICommand Run get");
				// Expects "gui open category <category> <building>", for example "gui open
				// category 2 5", which casts 2 to EShopCategory and 5 to BuildingTypeID. With
				// fewer than five words nothing opens, but true is still returned. int.Parse
				// throws on non-numeric text.
				if (arguments.Count > 2 && arguments[2]=="category")
				{
					int nameitem = 0;
					if (arguments.Count > 3) nameitem = int.Parse(arguments[3]);
					if (arguments.Count > 4) 
					{
						int nameitem2 = int.Parse(arguments[4]);
						var tmpBuildingTypeID = (SceneBuilder.BuildingTypeID)nameitem2;
						var tmpCategory = (LanguageKeys.EShopCategory)nameitem;
						ShopScreen.Instance.OpenOneShopItem(tmpCategory, tmpBuildingTypeID);
					}
				}
				return true;
			}
			if (arguments[1] == "closeshop")
			{
				Log.Simple("GUICommand Run closeshop");
				ShopScreen.Instance.CloseShop();
				return true;
			}
			if (arguments[1] == "name")
			{
				Log.Simple("GUICommand Run name");		
				// Only the yes button is handled. A name whose length lies inside the inclusive
				// minimum to maximum range is saved. When the save callback runs, the EnterName
				// key is marked complete and the window closes. Otherwise a too-short or too-long
				// message is shown and the window stays open.
				WindowsManager.findInstance.OpenPopupNameWindow(LanguageController.Instance.GetString("namewindow.description"), string.Empty, true, (type, window) => 
				{
					if(type == WindowsManager.ButtonType.yes)
					{
						if(window.inputText.text.Length >= ConstConfig.NAME_MINIMUM_LENGHT && window.inputText.text.Length <= ConstConfig.NAME_MAXIMUM_LENGHT )
						{
							ClientServerManager.Instance.SaveUserName(window.inputText.text,(result) =>
							{
								TutorialManager.Instance.SetKeyComplete("EnterName");
								window.CloseWindow();
							});
						}
						else if (window.inputText.text.Length < ConstConfig.NAME_MINIMUM_LENGHT)
						{
							MessagesManager.Instance.AddMessage(LanguageController.Instance.GetString("namewindow.tooshort"));
						}
						else if (window.inputText.text.Length > ConstConfig.NAME_MAXIMUM_LENGHT)
						{
							MessagesManager.Instance.AddMessage(LanguageController.Instance.GetString("namewindow.toolong"));
						}
					}
				});
				return true;
			}
			if (arguments[1] == "closeTraining")
			{
				WindowsManager.findInstance.CloseTrainingUnitsPanel();
				return true;
			}
			if (arguments[1] == "closePopup")
			{
				WindowsManager.findInstance.CloseTutorialPopupWindow();
				return true;
			}
		}
		return false;
	}
}
