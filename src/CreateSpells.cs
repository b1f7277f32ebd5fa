/// <summary>
/// Holder of the spell enum that SpellInfo uses. SpellInfo casts Spells to SpellTypeID and to int,
/// so each value has its SpellTypeID number.
/// </summary>
public class CreateSpells
{
	public enum Spells
	{
		RejunevatingWind = 1,
		SmokeBomb = 2,
		Ferocity = 3,
		Protection = 4,
		CannonBarrage = 5,
	}
}
