/*
 * Singleton panel showing the damage text and up to three stars. Each AddStar shows the next star
 * at once and hides that star's background 1.2 seconds later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class OverallDamagePanel : MonoBehaviour
{
    public GameObject[] stars;
    public GameObject[] starsBG;
    public int TotalStars
    {
        get
        {
            // Counts stars that have been started, including any still waiting to hide their
            // background.
            return starIndex;
        }
    }
    public ControlledTextField damageText;
    public UITextAnimator damageTextAnimator;
    private int starIndex;

    private RectTransform _transform;

    private Animator animator;

    public static OverallDamagePanel Instance;

    private void Awake()
    {
        Instance = this;
        damageText.update("0");
        starIndex = 0;
        damageTextAnimator.init(30f);
    }

    // Use this for initialization
    void Start()
    {
        _transform = GetComponent<RectTransform>();

        animator = GetComponent<Animator>();
    }

    void Update()
    {
        // Pressing F also adds a star.
        if (Input.GetKeyDown(KeyCode.F))
        {
            AddStar();
        }
    }

    public void AddStar()
    {
        if (starIndex < 3)
        {
            StartCoroutine(ShowStar(starIndex));
        }
    }

    IEnumerator ShowStar(int starCount)
    {
        // starIndex is increased before the first yield, so rapid calls use successive slots.
        var ind = starIndex;
        starIndex++;
        stars[ind].SetActive(true);
        yield return new WaitForSeconds(1.2f);
        starsBG[ind].SetActive(false);
    }
}
