/*
 * Formats a duration in seconds as localized day, hour, minute and second parts, space-separated,
 * keeping at most maxNumberOfItems parts.
 */
using System.Text;
using UnityEngine;

public class StringHelper {
	public static string GetTimeString(uint time, int maxNumberOfItems = 3) {
		StringBuilder builder = new StringBuilder();

		// Example: 90061 gives 1 day, then 3661 left for 1 hour, 61 % 60 for 1 minute, and 1
		// second. The default limit of 3 keeps days, hours and minutes and drops the seconds.
		int days = Mathf.FloorToInt((float) (time / (24 * 3600u)));
		int hours = Mathf.FloorToInt((float) (time % (24 * 3600u) / 3600u));
		int minutes = (Mathf.FloorToInt((float) (time % 3600u))) / 60;
		int seconds = Mathf.FloorToInt((float) (time % 60u));

		int numberOfItems = 0;

		// Units that are zero are skipped without using up the limit, so 3605 prints an hour part
		// and a seconds part.
		if (days > 0 && maxNumberOfItems > numberOfItems) {
			builder.Append(SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("value.days", days));
			numberOfItems++;
		}

		if (hours > 0 && maxNumberOfItems > numberOfItems) {
			if (numberOfItems > 0) {
				builder.Append(" ");
			}

			builder.Append (SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("value.hours", hours));
			numberOfItems++;
		}

		if (minutes > 0 && maxNumberOfItems > numberOfItems) {
			if (numberOfItems > 0) {
				builder.Append(" ");
			}

			builder.Append(SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("value.minutes", minutes));
			numberOfItems++;
		}

		// Seconds have no positive check, so a time of 0 still yields a seconds part. A limit of 0
		// or less yields an empty string.
		if (maxNumberOfItems > numberOfItems) {
			if (numberOfItems > 0) {
				builder.Append(" ");
			}

			builder.Append(SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("value.seconds", seconds));
			numberOfItems++;
		}

		return builder.ToString();
	}
}
