/*
 * Shows building health: SetBarValues activates the object, sets the fill material's Value to
 * current/total capped at maxBarValue and writes an optional text readout, while zero or negative
 * health hides the object. Awake hides the text, and drops it when HitManager is not created.
 */
using UnityEngine;

public class BuildingHealthBar : MonoBehaviour
{
    public Renderer fillRenderer;
    public TextMesh textHealth;
    [Range(0f, 1f)]
    public float maxBarValue = 0.99f;
    
    public void Awake()
    {
        if (!HitManager.isCreated)
        {
            if (textHealth)
            {
                textHealth.gameObject.SetActive(false);
            }
            textHealth = null;
        }
        if (textHealth)
            textHealth.gameObject.SetActive(false);
    }

    public void SetBarValues(float current, float total)
    {
        if(current > 0)
        {
            gameObject.SetActive(true);

            // E.g. 50 of 200 gives 0.25; with a text readout, 12.34 of 100 reads 12.3/100.
            float fillDelta = current / total;
            if (fillDelta > maxBarValue)
                fillDelta = maxBarValue;

            fillRenderer.material.SetFloat("Value", fillDelta);

            if (textHealth)
            {
                textHealth.text = current.ToString("0.0") + "/" + total.ToString("0");
            }
        }
        else if(this != null)
            gameObject.SetActive(false);
    }

    public bool isShown
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }
}
