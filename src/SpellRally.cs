/*
 * Rally spell that pulls every spawned warrior to the cast point and holds the effect for
 * time_freeze from the upgrade level. The constructor looks for a building under the cast point
 * and switches the circle's two children and animator trigger between a ground flag and a building
 * target. SpellTick is overridden so Pulse runs on every tick rather than on the pulse interval.
 * The spell therefore ends on elapsed time, not on a pulse count.
 */
using AI;
using UnityEngine;
using System.Collections.Generic;

class SpellRally : SpellBase
{
    private const int MAX_SORT_ORDER = 90;
    private bool rallyApplied = false;
    private Dictionary<int, Warrior> affectedUnits;
    /// <summary>
    /// Duration in server-timestamp units, counted from prevTime, which is set at construction and
    /// not reset in this class.
    /// </summary>
    private int timeActive;

    public SpellRally(Vector3 spawnPosition, SpellData userSpellInfo, GameObject spellCircle) : base(userSpellInfo, spawnPosition, spellCircle) {
        affectedUnits = new Dictionary<int, Warrior>();
        int spellLevel = ResearcesManager.Instance.GetCurrentSpellLevel((SpellTypeID) staticData.id);

        this.timeActive = staticData.upgrades[spellLevel - 1].time_freeze;

        // mask for looking for buildings
        var mask = 1 << LayerMask.NameToLayer("Building");
        // try to find building, where we cast this spell
        var colliders = Physics.OverlapSphere(spawnPosition, 1, mask);
        Building building = null;
        if (colliders.Length > 0) {
            // Only the first collider is used, and only a Building on that collider's own object;
            // otherwise the cast counts as open ground.
            building = colliders[0].GetComponent<Building>();
        }

        // choose circle type depending on target
        spellCircle.transform.GetChild(0).gameObject.SetActive(building == null);
        spellCircle.transform.GetChild(1).gameObject.SetActive(building != null);

        // if targeted area
        if (building == null) {
            // transform back to prefab value
            var distanceToCameraPlane = MAX_SORT_ORDER - (int) (spellCircle.transform.position.x + spellCircle.transform.position.z);
            var plane = spellCircle.transform.GetChild(0).gameObject.transform;
            var position = -CameraManager.Instance.forward * distanceToCameraPlane;
            // The world offset is divided by the circle's scale, with its z going to local y and
            // minus its y going to local z.
            plane.localPosition = new Vector3(position.x / spellCircle.transform.localScale.x, position.z / spellCircle.transform.localScale.y, -1 * position.y / spellCircle.transform.localScale.z);

            // play flag animation
            spellCircle.GetComponent<Animator>().SetTrigger("animate_flag");

        } else {
            // animate target
            spellCircle.GetComponent<Animator>().SetTrigger("animate_target");

            spellCircle.transform.position = building.centerPosition;
        }
    }

    public override void SpellTick() {
        Pulse();
    }

    protected override void Pulse() {
        for (int i = 0; i < WarUnitSpawner.Instance.spawnedWarrior.Count; i++) {
            Warrior warrior = WarUnitSpawner.Instance.spawnedWarrior[i] as Warrior;
            // There is no area check: every spawned warrior not yet recorded, including ones
            // spawned after the cast, loses its target, idles and is sent to the cast point once.
            if (!affectedUnits.ContainsKey(warrior.UnitData.UnitID)) {
                if (warrior.unitAI is WarriorAI)
                    (warrior.unitAI as WarriorAI).ResetTarget();
                warrior.Idle();
                warrior.MoveToPoint(spawnPosition, 0, true);
                affectedUnits.Add(warrior.UnitData.UnitID, warrior);
            }
        }
        // rallyApplied only stops the faction's sound from replaying; warriors are still gathered
        // on every tick.
        if (!rallyApplied) {
            if (UserData.isNinjaFaction) {
                Sounds.Spell_RallyAttack();
            } else {
                Sounds.Spell_MarksAttack();
            }
        }
        this.rallyApplied = true;


        timeDiff = timeActive - System.Math.Abs(UserData.Instance.serverTimestamp - prevTime);

        // When time runs out, every recorded warrior is idled and released through Dest before the
        // spell finishes.
        if (timeDiff <= 0) {
            if (affectedUnits.Count > 0) {
                foreach (var pair in affectedUnits) {
                    pair.Value.Idle();
                    pair.Value.Dest();
                }
            }
            FinishSpell();
        }
    }
}
