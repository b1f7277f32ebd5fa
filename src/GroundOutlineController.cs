/*
 * Keeps a grid mask texture of occupied ground on a material and drives that material's
 * "Intensivity" float up and down. On each level load GenerateTexture paints every registered
 * building's footprint plus a one-cell margin black, then binds the texture to the material as
 * "Mask". Static game events then keep it current: placing or moving an object repaints its old
 * and new cells, and cancelling clears them. IsPositionFree answers occupancy by reading the red
 * channel back. Every handler and coroutine shares the texture, alpha, animation flags and
 * lastState, and OnDestroy must remove each subscription made in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GroundOutlineController : SingletonMonoBehaviour<GroundOutlineController>
{
	public Material material;
	public Color baseColor;
	public Color warColor;
	private Texture2D texture;

	void OnLevelWasLoaded(int level)
	{
		// In battle the mask starts fully shown at intensity 1, and firstUnitSpawned is reset so
		// that flashes wait for the first spawn. In the village the mask starts hidden.
		if (GameManagers.Instance.isBattle)
		{
			firstUnitSpawned = false;
			material.color = warColor;
			StartCoroutine(GenerateTexture());
			material.SetFloat("Intensivity", 1.0f);
		}
		if (GameManagers.Instance.isVillage)
		{
			material.color = baseColor;
			StartCoroutine(GenerateTexture());
			material.SetFloat("Intensivity", 0.0f);
		}

		if (GameManagers.Instance.isEditor)
		{
			// Editor scenes rebuild the mask one frame later through EGenerateInEditor, with the
			// village colour and zero intensity.
			GenerateInEditor ();
		}
	}

	void Awake()
	{
		IsometricObject.movementStateChangedEvent += new Action<IsometricObject.MovementState, IsometricObject>(MovementStateChangedEvent);
		WarUnitSpawner.firstUnitSpawnedEvent += new Action(FirstUnitSpawnedEvent);
		BuildBuilder.tmpBuildingResetEvent += new Action<IsometricObject, bool>(BuildBuilder_tmpBuildingResetEvent);
		Building.cancleCreatingBuildingEvent += new Action<Building>(Building_cancleCreatingBuildingEvent);
		Building.startCreatingBuildingEvent += new Action<Building>(Building_startCreatingBuildingEvent);
		WarUnitSpawner.unitCanntSpawnEvent += new Action(WarUnitSpawner_unitCanntSpawnEvent);
	}

	public void GenerateInEditor ()
	{
		StartCoroutine (EGenerateInEditor());
	}
	
	IEnumerator EGenerateInEditor()
	{
		yield return null;
		material.color = baseColor;
		StartCoroutine(GenerateTexture());
		material.SetFloat("Intensivity", 0.0f);

	}

	void WarUnitSpawner_unitCanntSpawnEvent ()
	{
		// A failed spawn does nothing until the first unit has spawned.
		if (firstUnitSpawned)
		{
			if (!animationWasRun)
			{
				StartCoroutine(AnimateIntensivity());
			} else 
			{
				// While the flash is fading (speed below zero), alpha jumps back to 1 and the fade
				// restarts; while it is rising, it simply continues. Example: alpha 0.4 on the way
				// down becomes 1.0 and takes about another second to reach 0.
				if (animationSpeed < 0.0f)
					alpha = 1.0f;
			}
		}
	}

	void Building_startCreatingBuildingEvent (Building obj)
	{
		RecalculateTexture(obj);
	}

	void Building_cancleCreatingBuildingEvent (Building obj)
	{
		ClearTexture(obj);
	}

	void BuildBuilder_tmpBuildingResetEvent(IsometricObject obj, bool isApply)
	{
		if (!isApply)
		{
			ClearTexture(obj);
		}
	}

	void FirstUnitSpawnedEvent()
	{
		firstUnitSpawned = true;
		// Alpha starts at 1 so that AnimateIntensivityInWar fades the fully shown battle mask down
		// to 0 in about one second.
		alpha = 1.0f;
		StartCoroutine(AnimateIntensivityInWar());
	}

	private bool animationWasRun = false;
	private float animationSpeed = -1.0f;

	float alpha = 0.0f;

	bool firstUnitSpawned = false;

	/// <summary>
	/// Holds the last state reported by any object, not one per object, so a transition is detected
	/// across consecutive events whichever objects sent them.
	/// </summary>
	IsometricObject.MovementState lastState;

	void MovementStateChangedEvent(IsometricObject.MovementState state, IsometricObject isometricObj)
	{
		// Only the step from isMovingCorrect to isSelected repaints the mask and flashes it.
		if (state == IsometricObject.MovementState.isSelected &&
		    lastState == IsometricObject.MovementState.isMovingCorrect)
		{
			RecalculateTexture(isometricObj);
			if (!animationWasRun)
			{
				StartCoroutine(AnimateIntensivity());
			} else{
				if (animationSpeed < 0.0f)
					alpha = 1.0f;
			}
		}

		lastState = state;
	}

	public IEnumerator GenerateTexture()
	{
		// Waits for the next physics step before reading the registries.
		yield return new WaitForFixedUpdate();

		// The field is replaced at once, so RecalculateTexture and ClearTexture write into the new
		// texture while it is still being filled. Only painted pixels are set; the rest keep the
		// new texture's contents.
		texture = 
			new Texture2D(ConstConfig.MAP_SIZE_X, ConstConfig.MAP_SIZE_Z, TextureFormat.RGB24, false, false);
		texture.anisoLevel = 0;
		texture.filterMode = FilterMode.Point;

		Color blackColor = new Color (0f, 0f, 0f, 1f);
		int operationCount = 0;

		foreach(var build in ElementRegistrator.Instance.activeBuilds)
		{
			if (build.Key == SceneBuilder.BuildingTypeID.InvisibleTower)
			{
				continue;
			}

			for (int i = 0; i < build.Value.Count; i++) 
			{
				// Paints the footprint plus a one-cell margin: size 3 at (10, 5) covers x 9..13
				// and z 4..8, a 5 by 5 block. Clamping to 0..39 folds margin cells past the edge
				// onto the border.
				for (int x = -1; x < build.Value [i].size + 1; x++) 
				{
					for (int z = -1; z < build.Value [i].size + 1; z++) 
					{
						var offsetX = Mathf.Clamp ((int)build.Value [i].myTransform.position.x + x, 0, 39);
						var offsetZ = Mathf.Clamp ((int)build.Value [i].myTransform.position.z + z, 0, 39);

						texture.SetPixel (offsetX, offsetZ, blackColor);
					}
				}

				operationCount++;
				// Yields a frame after every 50 objects, so a crowded map is painted over several
				// frames instead of one.
				if (operationCount % 50 == 0)
				{
					yield return null;
				}
			}
		}

		// Decorations block ground only outside battle.
		if (!GameManagers.Instance.isBattle)
		{
			foreach(var dec in ElementRegistrator.Instance.activeDecorations)
			{
				for (int i = 0; i < dec.Value.Count; i++) 
				{
					for (int x = -1; x < dec.Value [i].size + 1; x++) 
					{
						for (int z = -1; z < dec.Value [i].size + 1; z++) 
						{
							var offsetX = Mathf.Clamp ((int)dec.Value [i].myTransform.position.x + x, 0, 39);
							var offsetZ = Mathf.Clamp ((int)dec.Value [i].myTransform.position.z + z, 0, 39);
							
							texture.SetPixel (offsetX, offsetZ, blackColor);
						}
					}

					operationCount++;
					if (operationCount % 50 == 0)
					{
						yield return null;
					}
				}
			}
		}
		
		// The material keeps its previous mask until this point, when the finished texture is
		// applied and bound.
		texture.Apply();
		material.SetTexture ("Mask", texture);
	}

	/// <summary>
	/// The cells around the previous position (previousPosition.y holds the z cell) turn white where
	/// IsFreeArea finds nothing nearby, so a vacated spot clears. The object's own footprint is
	/// then painted black, so its new cells stay blocked even where the first pass had whitened
	/// them.
	/// </summary>
	public void RecalculateTexture (IsometricObject isometricObj)
	{
		// Traps and invisible towers never change the mask.
		if (isometricObj is Trap || isometricObj is InvisibleTower)
		{
			return;
		}

		Color blackColor = new Color (0f, 0f, 0f, 1f);
		Color whiteColor = new Color (1f, 1f, 1f, 1f);
		
		for (int x = -1; x < isometricObj.size + 1; x++) 
		{
			for (int z = -1; z < isometricObj.size + 1; z++) 
			{
				var posX = Mathf.Clamp ((int)isometricObj.previousPosition.x + x, 0, 39);
				var posZ = Mathf.Clamp ((int)isometricObj.previousPosition.y + z, 0, 39);

				if (texture != null)
				{
					// Null as currentObj means any nearby blocking object keeps the cell black,
					// including this one if mapArray still holds it there.
					if (IsFreeArea (posX, posZ, null))
					{
						texture.SetPixel (posX, posZ, whiteColor);
					} else 
					{
						texture.SetPixel (posX, posZ, blackColor);
					}
				}
			}
		}

		for (int x = -1; x < isometricObj.size + 1; x++) 
		{
			for (int z = -1; z < isometricObj.size + 1; z++) 
			{
				var posX = Mathf.Clamp ((int)isometricObj.myTransform.position.x + x, 0, 39);
				var posZ = Mathf.Clamp ((int)isometricObj.myTransform.position.z + z, 0, 39);

				if (texture != null)
				{
					texture.SetPixel (posX, posZ, blackColor);
				}
			}
		}
		
		// Apply runs only once a texture has been built.
		if (texture != null)
			texture.Apply();
	}

	void ClearTexture (IsometricObject isometricObj)
	{
		// Returns without touching the mask for a missing or destroyed object, an ignored type, or
		// before any texture exists.
		if (isometricObj == null || isometricObj is Trap ||
		    isometricObj is InvisibleTower || isometricObj.myTransform == null || 
		    texture == null)
		    return;

		Color whiteColor = new Color (1f, 1f, 1f, 1f);
		
		for (int x = -1; x < isometricObj.size + 1; x++) 
		{
			for (int z = -1; z < isometricObj.size + 1; z++) 
			{
				var posX = Mathf.Clamp ((int)isometricObj.myTransform.position.x + x, 0, 39);
				var posZ = Mathf.Clamp ((int)isometricObj.myTransform.position.z + z, 0, 39);

				// Passing the object itself lets its own cells clear, while cells within one step
				// of another blocking object stay black.
				if (IsFreeArea (posX, posZ, isometricObj)) {
					texture.SetPixel (posX, posZ, whiteColor);
				}
			}
		}

		texture.Apply();
	}

	/// <summary>
	/// Rises at 1 per second to 1, then falls back to 0, about two seconds in all. animationWasRun
	/// blocks a second start, and the negative animationSpeed marks the falling half for the
	/// handlers that reset alpha.
	/// </summary>
	IEnumerator AnimateIntensivity()
	{
		animationWasRun = true;
		animationSpeed = 1.0f;
		alpha = 0.0f;

		while (alpha < 1.0f)
		{
			material.SetFloat("Intensivity", alpha);
			alpha += Time.deltaTime * animationSpeed;
			yield return null;
		}

		animationSpeed = -1.0f;
		while (alpha > 0.0f)
		{
			material.SetFloat("Intensivity", alpha);
			alpha += animationSpeed * Time.deltaTime;
			yield return null;
		}

		animationWasRun = false;
		material.SetFloat("Intensivity", 0.0f);
	}

	IEnumerator AnimateIntensivityInWar()
	{
		// Falls by 1 per second from the current alpha; starting at 1, it takes about a second.
		while (alpha > 0.0f)
		{
			material.SetFloat("Intensivity", alpha);
			alpha -= Time.deltaTime;
			yield return null;
		}
		
		material.SetFloat("Intensivity", 0.0f);
	}

	bool IsFreeArea (int centerX, int centerZ, IsometricObject currentObj)
	{
		// Checks the 3 by 3 cells around the centre. Obstacles, invisible towers, traps and
		// currentObj are ignored, and any other object makes the area not free. At the map edge,
		// clamping makes some cells be checked twice, which does not change the result.
		for (int i = -1; i < 2; i++) 
		{
			for (int j = -1; j < 2; j++) 
			{
				int coordX = Mathf.Clamp (centerX + i, 0, 39);
				int coordZ = Mathf.Clamp (centerZ + j, 0, 39);

				IsometricObject isometricObject = IsometricObject.mapArray [coordX, coordZ];
				if (isometricObject != null && !(isometricObject is Obstacle)
				    && isometricObject != currentObj
				    && !(isometricObject is InvisibleTower)
				    && !(isometricObject is Trap)) {
					return false;
				} 
			}
		}
		return true;
	}

	public bool IsPositionFree(int x, int z)
	{		
		if(texture != null)
		{
			// With no texture, no position counts as free. Coordinates below 0 or above the map
			// size count as free.
			if (x < 0 || x > ConstConfig.MAP_SIZE_X || z < 0 || z > ConstConfig.MAP_SIZE_Z)
			{
				return true;
			}
			
			// A red value of exactly 0 marks a painted, occupied cell.
			return texture.GetPixel(x, z).r == 0.0f ? false : true;
		} else 
			return false;
	}

	void OnDestroy()
	{
		// Removing with new delegates matches the handlers added in Awake, because delegates
		// compare equal by target and method.
		IsometricObject.movementStateChangedEvent
			-= new Action<IsometricObject.MovementState, IsometricObject>(MovementStateChangedEvent);
		WarUnitSpawner.firstUnitSpawnedEvent
			-= new Action(FirstUnitSpawnedEvent);
		BuildBuilder.tmpBuildingResetEvent
			-= new Action<IsometricObject, bool>(BuildBuilder_tmpBuildingResetEvent);	
		Building.cancleCreatingBuildingEvent
			-= new Action<Building>(Building_cancleCreatingBuildingEvent);	
		Building.startCreatingBuildingEvent
			-= new Action<Building>(Building_startCreatingBuildingEvent);	
		WarUnitSpawner.unitCanntSpawnEvent 
			-= new Action (WarUnitSpawner_unitCanntSpawnEvent);
	}
}
