/*
 * Fills a pooled progress bar. Both UpdateValue overloads clamp a negative current value to 0, set
 * the slider to current over total and write a localised label built from the key plus a suffix.
 */
using UnityEngine;
using UnityEngine.UI;


public class SliderObject: MPoolObject
{
    [SerializeField]
    private Image image;
    [SerializeField]
    private GameObject mainGameObject;
    [SerializeField]
    private Slider mainSlider;
    public Text mainText;
    [SerializeField]
    private SliderObject extraSlider;

    public LocalizationData locData;


    public void UpdateValue(string key,float currentValue, float totalValue)
    {
        mainGameObject.SetActive(true);
        if (currentValue < 0) currentValue = 0;
        mainSlider.value = currentValue / totalValue;
        // This shows the smaller of the two values, so the text never shows more than full.
        mainText.text = LanguageController.Instance.GetStringFormat(key + ".iv", Mathf.FloorToInt(Mathf.Min(currentValue, totalValue)));
    }

    public void UpdateValue(float nextValue,float currentValue, float totalValue, bool showOf, Sprite sprite = null, string key = "")
    {

        // The gain is taken before the clamp. For example, next 7, current 5 and total 10 give a
        // slider value of 0.5 and a plus-style label with 5, 2 and 10.
        float diff = nextValue - currentValue;

        mainGameObject.SetActive(true);

        if (currentValue < 0) currentValue = 0;
        mainSlider.value = currentValue / totalValue;

        if (diff > 0)
        {
            string locKey = key + (showOf ? ".vpvsv" : ".vpv");
            mainText.text = LanguageController.Instance.GetStringFormat(locKey, (currentValue >= totalValue ? totalValue : currentValue), diff, totalValue);
        }
        else
        {
            string locKey = key + (showOf ? ".vsv" : ".iv");
            // With no gain, the label shows the total once next reaches it and otherwise shows the
            // current value.
            mainText.text = LanguageController.Instance.GetStringFormat(locKey, (nextValue >= totalValue ? totalValue : currentValue), totalValue);
        }

        if (sprite != null)
        {
            image.sprite = sprite;
        }
    }


}
