/*
 * Thorn trap that draws its armed and sprung states as the left and right halves of one texture by
 * rewriting the UVs of the level mesh. On activation it waits half a second, shows the sprung half
 * and kills warriors in range up to a camp-size budget. Then it plays the explosion, disarms,
 * fades the mesh out through vertex colors and hides the textures. Outside battles and visits,
 * Start and a completed rearm set the half that matches the armed state.
 */
using System.Collections;
using UnityEngine;

public class ThornTrap : Trap
{
    [SerializeField] private Transform _explosionPositionTransform;
    private MeshFilter meshFilter;

    private void Start()
    {
        // Calls the base Start explicitly, then sets the frame for the home base only; in battle
        // or a visit the base hides the trap.
        base.Start();
        if (!SingletonMonoBehaviour<GameManagers>.Instance.isBattle
            && !SingletonMonoBehaviour<VisitManager>.Instance.isVisiting)
        {
            buildingVisuals.SetTexture(0);
            UpdateMesh(isArmed ? 0 : 1);
        }
    }

    private void UpdateMesh(int frame)
    {
        if (meshFilter == null)
        {
            // The mesh filter is cached from the current level texture on first use.
            meshFilter = (buildingVisuals.currentLevelTexture as BuildingLevelTextureWall).meshFilter;
        }
        if (meshFilter == null)
        {
            return;
        }
        Vector2[] defaultUV = new Vector2[meshFilter.mesh.vertexCount];
        // Frame 0 gives offset 0 and frame 1 gives offset 0.5, each covering half the width.
        Vector2 frameOffset = new Vector2(frame / 2f, 0);
        Vector2 frameSize = new Vector2(0.5f, 1);
        // Only the first four vertices get UVs: (0,0), (0.5,1), (0.5,0), (0,1) plus the offset;
        // any further vertices keep zero.
        defaultUV[0] = frameOffset;
        defaultUV[1] = frameSize + frameOffset;
        defaultUV[2] = new Vector2(frameSize.x, 0) + frameOffset;
        defaultUV[3] = new Vector2(0, frameSize.y) + frameOffset;
        meshFilter.mesh.uv = defaultUV;
    }

    private void UpdateMesh(Color color)
    {
        if (meshFilter == null)
        {
            meshFilter = (buildingVisuals.currentLevelTexture as BuildingLevelTextureWall).meshFilter;
        }
        if (meshFilter == null)
        {
            return;
        }
        // Four colors, matching the four vertices the UV code writes.
        Color[] settingColor = { color, color, color, color };
        meshFilter.mesh.colors = settingColor;
    }

    protected override void ReArmComplited()
    {
        UpdateMesh(isArmed ? 0 : 1);
    }

    protected override void Activate()
    {
        buildingVisuals.SetTexture(0);
        StartCoroutine(Explosion());
    }

    private IEnumerator Explosion()
    {
        yield return new WaitForSeconds(0.5f);
        UpdateMesh(1);
        Collider[] coll = Physics.OverlapSphere(centerPosition, damageRadius, 1 << layerForAction);

        // Damage is used here as a camp-size budget, not hit points: with budget 10 and warriors
        // of size 4, 5 and 3, the first two use 9 and the third (3 > 1) is skipped.
        int sizeLeft = (int)damage;
        for (int i = 0; i < coll.Length && sizeLeft > 0; i++)
        {
            Warrior warrior = coll[i].GetComponentInChildren<Warrior>();
            if (warrior && IsValidTarget(warrior))
            {
                if (warrior.UnitData.SizeInCamp > sizeLeft)
                {
                    continue;
                }
                sizeLeft -= warrior.UnitData.SizeInCamp;
                DamageData data = new DamageData();
                // A hit equal to the warrior's total health kills it outright.
                data.damage = warrior.UnitData.TotalHealth;
                data.type = DamageData.DAMAGE_TYPE.TRAP;
                data.attacker = this;
                warrior.GotHit(data);
            }
        }

        Explode();

        SetArmedState(false);

        Color startColor = Color.white;
        Color finishColor = new Color(1f, 1f, 1f, 0f);
        float amt = 0;
        // Alpha falls by half of deltaTime per frame, so the fade from opaque to clear takes about
        // two seconds.
        while (amt < 1)
        {
            amt += Time.deltaTime * 0.5f;
            Color color = Color.Lerp(startColor, finishColor, amt);
            UpdateMesh(color);
            yield return null;
        }
        
        buildingVisuals.DisableAllTextures();
    }

    protected override Vector3 GetExplosionPosition()
    {
        return _explosionPositionTransform.position;
    }
}
