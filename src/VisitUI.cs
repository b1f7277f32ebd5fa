/*
 * Shows the visited player's name, level, experience, experience bar and trophies from
 * VisitManager's visit data. The fields are filled on Start and again whenever UpdateTexts is
 * called.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisitUI : MonoBehaviour {

    public Text userName;
    public Text userLevel;
    
    public Text expText;
    public Text trophiesText;

    public Text goToBaseText;

    public Slider expSlider;

	void Start () {
        UpdateTexts();
	}

    public void UpdateTexts()
    {
        userName.text = VisitManager.Instance.visitData.userModel.name;
        
        Utility.SetValueText(userLevel, VisitManager.Instance.visitData.userModel.level);
        Utility.SetValueText(expText, VisitManager.Instance.visitData.userModel.exp);
        expSlider.value = VisitManager.Instance.visitData.userModel.exp / VisitManager.Instance.visitData.userModel.total_exp;
        
        Utility.SetValueText(trophiesText, VisitManager.Instance.visitData.userModel.trophies);

        Utility.SetLocalizeText(goToBaseText, "visit.home");

    }
    public void GoToBaseButton()
    {
        Sounds.UiOnClick();
        // The visiting flag is cleared before the loading canvas starts loading GameScene.
        VisitManager.Instance.isVisiting = false;
        LoadingCanvas.Instance.StartLoadingScene("GameScene", true, false);
    }


}
