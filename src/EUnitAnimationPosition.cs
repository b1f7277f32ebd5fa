/// <summary>
/// Sprite-sheet row of a unit animation (DirectionCalculate.CurrentRow, 0..4); the right-hand
/// directions are the left-hand rows flipped.
/// </summary>
public enum EUnitAnimationPosition
{
	Up = 0,
	UpLeft = 1,
	Left = 2,
	DownLeft = 3,
	Down = 4,
}
