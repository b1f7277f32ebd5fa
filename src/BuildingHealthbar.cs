/*
 * Draws a floating health bar over a building. InitData places it above a world point, and
 * SetBarValues drives the fill shader and an optional text label, hiding the bar once health is
 * zero or below.
 */
using UnityEngine;
using System;

public class BuildingHealthbar : BuildingPartBase {
	public float DefaultOffsetByY;
	public Renderer fillRenderer;
	public TextMesh textHealth;
	[Range(0f, 1f)]
	public float maxBarValue = 0.99f;

    public override void InitData(Transform parent, Vector3 pos)
    {
	    transform.SetParent(parent);
	    transform.position = pos + new Vector3(0f, DefaultOffsetByY , 0f);

	    // For right-to-left languages the bar is mirrored with a negative x scale; using Abs means
	    // a repeated call keeps it mirrored instead of flipping it back.
	    if (LanguageController.IsRTL)
	    {        
		    transform.LocalScaleX(-Mathf.Abs(transform.localScale.x));
	    }
    }

	public void Awake(){
		// The text always starts hidden, and without a HitManager the reference is also dropped,
		// so SetBarValues never writes text.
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

	public void SetBarValues (float current, float total)
	{
	    if (current > 0)
	    {
	        gameObject.SetActive (true);
	        // Capped at maxBarValue: 120 of 100 gives 1.2, which is drawn as 0.99. A total of 0
	        // yields float infinity, which is capped the same way.
	        var value = current/total;
	        if (value > maxBarValue)
	            value = maxBarValue;

	        fillRenderer.material.SetFloat("Value", value);

	        if (textHealth)
	        {
	            // Example label: current 37.5 and total 100 give "37.5/100".
	            textHealth.text = current.ToString("0.0") + "/" + total.ToString("0");
	        }
	    }
	    else
	    {
	        if (this != null)
	            gameObject.SetActive (false);
	    }
	}

		public bool isShown
		{
				get
				{
						return gameObject.activeSelf;
				}
				set
				{
						gameObject.SetActive(value);
		}
		}

}
