using System;
using UnityEngine;

/// <summary>
/// Small shared conversions: time text, gem prices, faction numbers, angles and trophies.
/// </summary>
public static class Helper
{
	// Gem prices match the game server: one gem per started minute and one per started hundred
	// units of gold or elixir, at least one gem for anything above zero.
	private const int SECONDS_PER_GEM = 60;
	private const int RESOURCES_PER_GEM = 100;

	/// <summary>
	/// Time text with the two largest non-zero parts, for example "1d 2h" or "5m 3s". Negative
	/// values show as zero seconds.
	/// </summary>
	public static string CovertTimeFromSecond(double seconds)
	{
		if (seconds < 0 || double.IsNaN(seconds))
		{
			seconds = 0;
		}
		if (seconds > uint.MaxValue)
		{
			seconds = uint.MaxValue;
		}
		return StringHelper.GetTimeString((uint)Math.Ceiling(seconds), 2);
	}

	public static int TimeIntoGems(float seconds)
	{
		if (seconds <= 0)
		{
			return 0;
		}
		return Mathf.Max(1, Mathf.CeilToInt(seconds / SECONDS_PER_GEM));
	}

	public static int ResourceIntoGems(int amount)
	{
		if (amount <= 0)
		{
			return 0;
		}
		return Mathf.Max(1, (amount + RESOURCES_PER_GEM - 1) / RESOURCES_PER_GEM);
	}

	/// <summary>
	/// The server numbers the factions 1 pirate and 2 ninja (0 none); the client numbers them 0 ninja
	/// and 1 pirate. Server 0 gives 0, which UserData then replaces with the saved faction.
	/// </summary>
	public static int FactionServerToClient(int serverFaction)
	{
		return serverFaction == 1 ? 1 : 0;
	}

	/// <summary>
	/// Ground-plane angle in degrees from one point to another, from -180 to 180; 0 points along +x
	/// and 90 along +z.
	/// </summary>
	public static float GetAttackAngle(Vector3 from, Vector3 to)
	{
		return Mathf.Atan2(to.z - from.z, to.x - from.x) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// Screen angle in degrees from one point to another, from 0 to 360; 0 points right and 90 up
	/// the screen, so angles above 180 aim at the lower half. The world step is turned into the main
	/// camera's view; without a camera the isometric view is approximated (world x is screen x, and
	/// world y and z both rise up the screen).
	/// </summary>
	public static float GetAttackAngleScreen(Vector3 from, Vector3 to)
	{
		Vector3 delta = to - from;
		float x;
		float y;
		Camera camera = Camera.main;
		if (camera != null)
		{
			Vector3 local = Quaternion.Inverse(camera.transform.rotation) * delta;
			x = local.x;
			y = local.y;
		}
		else
		{
			x = delta.x;
			y = delta.y + delta.z;
		}
		float angle = Mathf.Atan2(y, x) * Mathf.Rad2Deg;
		if (angle < 0)
		{
			angle += 360f;
		}
		return angle;
	}

	public static Vector3 RandomVector3(Vector3 min, Vector3 max)
	{
		return new Vector3(UnityEngine.Random.Range(min.x, max.x), UnityEngine.Random.Range(min.y, max.y), UnityEngine.Random.Range(min.z, max.z));
	}

	/// <summary>
	/// Point at t (0..1) on the quadratic curve from p0 to p1 pulled toward control.
	/// </summary>
	public static Vector3 Bezier3D(Vector3 p0, Vector3 control, Vector3 p1, float t)
	{
		float u = 1f - t;
		return p0 * (u * u) + control * (2f * u * t) + p1 * (t * t);
	}

	/// <summary>
	/// Resources path of the flag animation sheet of a decoration type.
	/// </summary>
	public static string GetFlagAnimationName(int decorTypeId)
	{
		return ConstConfig.FLAG_ANIMTION_TEXTURE_PATH + decorTypeId;
	}

	/// <summary>
	/// Share of the full win by stars: 3 stars give all of it, 1 star a third.
	/// </summary>
	public static int GetWinTrophiesByStars(float winTrophies, int stars)
	{
		stars = Mathf.Clamp(stars, 0, 3);
		return Mathf.RoundToInt(winTrophies * stars / 3f);
	}

	/// <summary>
	/// A loss (a negative change) never takes the player's trophies below zero, so a new player with
	/// no trophies loses none. Gains pass unchanged.
	/// </summary>
	public static int GetTrophiesForNewPlayer(int trophies)
	{
		if (trophies >= 0)
		{
			return trophies;
		}
		int owned = SingletonMonoBehaviour<UserData>.Instance != null ? SingletonMonoBehaviour<UserData>.Instance.Trophies : 0;
		return Mathf.Max(trophies, -Mathf.Max(owned, 0));
	}

	/// <summary>
	/// Whether a screen position lies inside the rect transform's on-screen rectangle.
	/// </summary>
	public static bool IsPositionInRectTransform(RectTransform rectTransform, Vector2 screenPosition)
	{
		if (rectTransform == null)
		{
			return false;
		}
		// UI canvases here are screen-space overlays, where world corners are screen pixels.
		Vector3[] corners = new Vector3[4];
		rectTransform.GetWorldCorners(corners);
		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		for (int i = 0; i < corners.Length; i++)
		{
			minX = Mathf.Min(minX, corners[i].x);
			maxX = Mathf.Max(maxX, corners[i].x);
			minY = Mathf.Min(minY, corners[i].y);
			maxY = Mathf.Max(maxY, corners[i].y);
		}
		return screenPosition.x >= minX && screenPosition.x <= maxX && screenPosition.y >= minY && screenPosition.y <= maxY;
	}
}
