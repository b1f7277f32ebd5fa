/// <summary>
/// Spell type. The numbers are the static data's spell id and the server's spell_type_id
/// (SpellsManager: spellNames[id - 1], SpawnSpellByID); ToString() is used in icon paths.
/// </summary>
public enum SpellTypeID
{
	RejuvenatingWind = 1,
	SmokeBomb = 2,
	Ferocity = 3,
	Protection = 4,
	CannonBarrage = 5,
	DrunkenRage = 6,
	Rally = 7,
	XMarksTheSpot = 8,
}
