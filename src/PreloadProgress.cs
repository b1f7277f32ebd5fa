/*
 * Sums weighted loading parts into one progress figure.
 */
using UnityEngine;
using System.Collections.Generic;

public class PreloadPart
{
	public float Progress;
	public float PartOfLoadingInPercents;

	public PreloadPart(float partOfLoadingInPercents)
	{
		this.PartOfLoadingInPercents = partOfLoadingInPercents;
	}
}

public class PreloadProgress
{
	public List<PreloadPart> PreloadParts = new List<PreloadPart>();

	public PreloadProgress()
	{
	}

	public float GetTotalProgress()
	{
		float totalProgress = 0.0f;

		foreach(PreloadPart curPreloadPart in PreloadParts)
		{
			// Parts at progress 0.5 with weight 40 and 1.0 with weight 60 give 20 + 60 = 80, so
			// the result's scale follows the weights.
			totalProgress += curPreloadPart.Progress * curPreloadPart.PartOfLoadingInPercents;
		}

		return totalProgress;
	}
}
