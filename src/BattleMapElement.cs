/*
 * Drives one level marker on the battle map. Locked, Unlocked and ComingSoon set its look and the
 * locked flag, and AddStars lights earned stars and asks BattleMapElementsController to recount.
 * While the marker is unlocked, Click plays a sound and hands this element to the controller, and
 * ShowButton and HideButton fade the attack button and map name in or out through coroutines.
 * Start localises the texts, picks the button sprite by faction and shows the tutorial arrow
 * during the tutorial.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BattleMapElement : MonoBehaviour {

    [Tooltip("Index of the level that will be loaded.\nIt is selected in BattleMapElementsController.cs, depending on position in elements array.")]
    public int loadingLevelIndex;

    //Stars and their backgrounds
    public GameObject[] stars;
    public GameObject[] starsBG;

    //Image of line point
    public Image[] points;
    //Line point sprites
    public Sprite activePoint;
    public Sprite disablePoint;
    //Locked canvas
    public GameObject lockIcon;

    //Attack button
    public GameObject inWarButton;
    public Image buttonBG;
    public Image inWarButtonBG;
    public Text buttonText;

    //Arrow shows clicked button for tutorial users
    public GameObject arrow;//onMap
    public GameObject arrowInAttackButton;//onButtonOnMap

    public Sprite piratesButton;
    public Sprite ninjasButton;

    //Text with name of map
    public Text mapNameText;

    [Space(10)]
    public GameObject comingSoonContainer;
    public Text comingSoonText;

    public Material grayscale;

    //Loot info of map
    public int lootGold;
    public int lootOil;
    public int totalGold;
    public int totalOil;

    //Last progress of this map
    public int lastProgress;
    //Active stars count
    public int activeStars;

    //Locked or not
    private bool locked;

    void Start()
    {
        buttonText.text = LanguageController.Instance.GetString("BattleWindow.Attack");
        comingSoonText.text = LanguageController.Instance.GetString("League.ComingSoon");

        // Faction 0 gets the ninja button sprite; every other faction value gets the pirate one.
        if (UserData.Instance.faction == 0)
        {
            buttonBG.sprite = ninjasButton;
        }
        else
        {
            buttonBG.sprite = piratesButton;
        }
        if (TutorialManager.Instance.isTutorial() && arrow != null)
        {
            arrow.SetActive(true);
        }
    }

    public void Unlocked()
    {
        // The loop runs over stars.Length but writes starsBG, so starsBG needs at least as many
        // entries as stars. The stars themselves stay off until AddStars turns them on.
        for (int i = 0; i < stars.Length; i++)
        {
            starsBG[i].SetActive(true);
        }

        for (int i = 0; i < points.Length; i++)
        {
            points[i].sprite = activePoint;
        }

        buttonBG.material = null;

        lockIcon.SetActive(false);

        locked = false;
    }

    public void Locked()
    {
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(false);
            starsBG[i].SetActive(false);
        }

        for (int i = 0; i < points.Length; i++)
        {
            points[i].sprite = disablePoint;
        }

        // Greys the button and hides the attack button; ShowButton and HideButton do nothing while
        // locked is true.
        buttonBG.material = grayscale;

        lockIcon.SetActive(true);
        inWarButton.SetActive(false);

        locked = true;
    }

    public void ComingSoon()
    {
        Locked();
        comingSoonContainer.SetActive(true);
    }

    public void AddStars(int starsCount)
    {
        // When starsCount is larger than stars.Length the loop never runs, yet the controller
        // still recounts. activeStars is never reset, so with 3 stars, calling AddStars(2) twice
        // leaves it at 4.
        for (int i = 0; i < starsCount && starsCount <= stars.Length; i++)
        {
            if (stars[i] != null) stars[i].SetActive(true);
            activeStars++;
        }

        BattleMapElementsController.Instance.RecalculateStars();
    }

    public void Click()
    {
        if (!locked)
        {
            Sounds.UiOnClick();
            BattleMapElementsController.Instance.Click(this);
            if (TutorialManager.Instance.isTutorial())
            {
                if (arrowInAttackButton != null) arrowInAttackButton.SetActive(true);
                if (arrow != null) arrow.SetActive(false);
            }
        }
    }

    public void AttackClick()
    {
        BattleMapElementsController.Instance.AttackClick(this);
        if (arrowInAttackButton != null) arrowInAttackButton.SetActive(false);
    }

    public void ShowButton()
    {
        if (!locked)
        {
            // Stopping the running fade first keeps Show and Hide from writing the colours at the
            // same time.
            StopAllCoroutines();
            StartCoroutine(Show());
        }
    }

    IEnumerator Show()
    {
        inWarButton.SetActive(true);
        mapNameText.gameObject.SetActive(true);

        Color _clr = new Color(1, 1, 1, 0);

        while (_clr.a < 1f)
        {
            // Alpha rises by 2 per second, so the fade-in takes about half a second and may end
            // slightly above 1.
            _clr.a += 2 * Time.deltaTime;
            inWarButtonBG.color = _clr;
            buttonText.color = _clr;
            mapNameText.color = _clr;
            yield return new WaitForEndOfFrame();
        }
    }

    public void HideButton()
    {
        if (!locked)
        {
            StopAllCoroutines();
            StartCoroutine(Hide());
        }
    }

    IEnumerator Hide()
    {
        Color _clr = new Color(1, 1, 1, 1);
        while (_clr.a > 0f)
        {
            // The fade-out runs twice as fast, about a quarter of a second, and the objects are
            // switched off only once alpha reaches 0.
            _clr.a -= 4 * Time.deltaTime;
            inWarButtonBG.color = _clr;
            buttonText.color = _clr;
            mapNameText.color = _clr;
            yield return new WaitForEndOfFrame();
        }

        mapNameText.gameObject.SetActive(false);
        inWarButton.SetActive(false);
    }
}
