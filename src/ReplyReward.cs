/// <summary>
/// Reward kind of a clan tournament place; the number indexes TopClansTab.WinRecources.
/// </summary>
public enum ReplyReward
{
	GOLD = 0,
	ELIXIR = 1,
	GEMS = 2,
}
