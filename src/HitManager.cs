/*
 * Shows floating text (damage numbers, spell messages and mine yields) using a pool of DamageText
 * objects cloned from numsPrefab. Awake fills the pool and subscribes to static events. Each
 * handler takes an element through GetElement and places it at a random offset above its target.
 * It passes HideDamageText as the callback that deactivates the element and releases it back to
 * the pool.
 */
using UnityEngine;
using System;


public class HitManager : SingletonMonoBehaviour<HitManager> 
{
	public class CustomParams
	{
		public Vector3 pos;
		public string text;
		public Color color;
		public int fontSize;
		public float duration;

		public CustomParams(Vector3 pos, string text, Color color, int fontSize, float duration)
		{
			this.pos = pos;
			this.text = text;
			this.color = color;
			this.fontSize = fontSize;
			this.duration = duration;
		}
	}

	public GameObject numsPrefab;
	public int countInPool = 10;

	private PoolResource<DamageText> objects;

	public static bool isCreated = false;

	void Awake()
	{
		objects = new PoolResource<DamageText>();

		DontDestroyOnLoad(numsPrefab);

		// Pre-made elements start inactive and parented under this manager, so the first
		// countInPool texts need no Instantiate.
		for (int i = 0; i < countInPool; i++)
		{
			var newDamageText = Instantiate(numsPrefab) as GameObject;
			var tr = newDamageText.transform;
			tr.parent = transform;
			newDamageText.SetActive(false);
			objects.Release(newDamageText.GetComponent<DamageText>());
		}
		
		isCreated = true;

		// The hit events are not subscribed here, while OnDestroy also removes handlers for them.
		Mine.collectedEvent += new Action<Building, float, Color>(Mine_collectedEvent);
		SpellBase.warriorAffectedBySpellEvent += new Action<Warrior, string, Color>(Warrior_affectedBySpellEvent);
		SpellBase.customAffectedBySpellEvent += new Action<CustomParams>(CustomPos_affectedBySpellEvent);
	}

	void Building_hitInWarEvent(Building obj, float damage)
	{
		Vector3 rand = Helper.RandomVector3(new Vector3(0f, 0.5f, 0f), new Vector3(1f, 1f, 1f));
		GetElement().ShowText(damage, obj.centerPosition + rand, Color.green, HideDamageText);
	}

	void Warrior_gotHitEvent(Warrior obj, float damage)
	{
		if (obj != null)
		{
			// upIndent is how far the animated sprite sits above its shadow, so the text clears a
			// raised sprite. Example: sheet y 1.2 over shadow y 0.2 gives y bounds 1.5 to 1.75
			// above the ground position.
			var upIndent = obj.AnimationSheetControlTransform.position.y - obj.ShadowTransform.position.y;
			Vector3 rand = Helper.RandomVector3(new Vector3(0f, upIndent + 0.5f, 0f), new Vector3(1f, upIndent + 0.75f, 1f));
			GetElement().ShowText(damage, obj.GroundControlTransform.position + rand, Color.red, HideDamageText);
		}
	}

	void Warrior_affectedBySpellEvent(Warrior obj, string text, Color color)
	{
		var upIndent = obj.AnimationSheetControlTransform.position.y - obj.ShadowTransform.position.y;
		Vector3 rand = Helper.RandomVector3(new Vector3(0f, upIndent + 0.5f, 0f), new Vector3(1f, upIndent + 0.75f, 1f));
		GetElement().ShowText(text, obj.GroundControlTransform.position + rand, color, -1f, HideDamageText);
	}

	void CustomPos_affectedBySpellEvent(CustomParams customParams)
	{
		Vector3 rand = Helper.RandomVector3(new Vector3(0f, customParams.pos.y + 0.5f, 0f), new Vector3(1f, customParams.pos.y + 0.75f, 1f));
		GetElement().ShowText(customParams.text, customParams.pos + rand, customParams.color, 
		                      customParams.duration, customParams.fontSize, HideDamageText);
	}

	void HideDamageText (DamageText damageText)
	{
		damageText.gameObject.SetActive(false);
		objects.Release(damageText);
	}

	DamageText GetElement()
	{
		DamageText freeElement = objects.Get();

		// When Get yields null, a new instance is made outside the pool. HideDamageText later
		// releases it into the pool like the others.
		if (freeElement == null)
		{
			var newElement = Instantiate(numsPrefab) as GameObject;
			var newElementTr = newElement.transform;
			newElementTr.parent = transform;
			freeElement = newElement.GetComponent<DamageText>();
		}

		freeElement.gameObject.SetActive(true);

		return freeElement;
	}

	/// <summary>
	/// Removing with new delegates matches the handlers added in Awake, because delegates compare
	/// equal by target and method.
	/// </summary>
	void OnDestroy()
	{
		Warrior.gotHitEvent -= new Action<Warrior, float>(Warrior_gotHitEvent);
		Building.hitInWarEvent -= new Action<Building, float>(Building_hitInWarEvent);
		SpellBase.warriorAffectedBySpellEvent -= new Action<Warrior, string, Color>(Warrior_affectedBySpellEvent);
		SpellBase.customAffectedBySpellEvent 
			-= new Action<CustomParams>(CustomPos_affectedBySpellEvent);
		Mine.collectedEvent -= new Action<Building, float, Color>(Mine_collectedEvent);
	}

	void Mine_collectedEvent (Building obj, float count, Color color)
	{
		// Nothing is shown without a prefab to copy.
		if (numsPrefab == null)
		{
			return;
		}

		Vector3 rand = Helper.RandomVector3(new Vector3(0f, 0.5f, 0f), new Vector3(1f, 1f, 1f));

		var dt = GetElement();

		// Mine text gets a duration of 2 and has a FadingText component added after it is shown.
		dt.ShowText(count.ToString(), obj.centerPosition + rand, color, 2f, HideDamageText);
		dt.gameObject.AddComponent<FadingText>();
	}
}
