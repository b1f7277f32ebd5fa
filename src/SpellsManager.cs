/*
 * Keeps the player's spells in two stores: spells still in production, grouped by type, and
 * finished spells the player owns, keyed by id. It also casts spells in battle. Initialize splits
 * server JSON between the two stores. Update checks the queue about once per second of server
 * time, and each finished spell moves to the owned store and raises onSpellCreateFinish. Starting,
 * instantly finishing and cancelling production first call ClientServerManager, and the stores
 * change only inside its success callbacks. Casting starts from the enemy-field touch event,
 * creates a SpellBase subclass, and adds it to activeSpells. FixedUpdate then ticks each active
 * spell until FinishSpell or the war-end handler removes it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpellsManager : SingletonMonoBehaviour<SpellsManager>
{
	/// <summary>
	/// Minimum gap between queue checks in Update, in the units of UserData.serverTimestamp.
	/// </summary>
	private const double INTERVAL_CREATING_SPELLS = 1;
	private const double INTERVAL_EFFECTS = 0.1;
	/// <summary>
	/// Holds only spells still in production; Update and CancelCreateSpell drop a type's entry once
	/// its list empties.
	/// </summary>
	private Dictionary<SpellTypeID, List<SpellData>> _spellsQueue; // ключ тип, цепочка - очередь заклинаний
	/// <summary>
	/// Normally keyed by SpellId, but InitializeForReply keys it by type number instead.
	/// </summary>
	private Dictionary<int, SpellData> _userSpells;   // заклинания 

	/// <summary>
	/// Update sets this to the first unfinished queued spell while it is null, and UpdateNextModel
	/// sets it directly; it is cleared when the queue is empty, when that spell is cancelled, or by
	/// ResetNextModel.
	/// </summary>
	private SpellData _currentCreatingSpell;
	/// <summary>
	/// Both reference times start at 0, so the first frame with a server timestamp of at least the
	/// interval triggers a pass at once.
	/// </summary>
	private double _prevTime = 0;
	private double _prevTimeForEffects = 0;

	/// <summary>
	/// Raised with the type and spell id both when the server accepts a new order and when
	/// production of a queued spell completes.
	/// </summary>
	public event Action<SpellTypeID, int> onSpellCreateFinish;
	public event Action<SpellTypeID> onSpellCancelFinish;

	/// <summary>
	/// Prefab names under Resources/Spells; CreateSpellCircle reads entry Data.id - 1, so the order
	/// must follow the static spell ids starting at 1.
	/// </summary>
	private readonly string[] spellNames = { "SpellRejuvenatingWind",
											"SpellSmokeBomb",
											"SpellFerocity",
											"SpellProtection",
											"SpellCannonBarrage",
											"SpellDrunkenRage",
											"SpellRally",
											"SpellXmarksTheSpot"};


	/// <summary>
	/// Returns the live dictionary; InstantFinishCreateAllSpells swaps in a new one, so a reference
	/// held from before that points at the old contents.
	/// </summary>
	public Dictionary<SpellTypeID, List<SpellData>> GetSpellsQueue
	{
		get
		{
			return _spellsQueue;
		}
	}

	public SpellData GetCurrentCreatingSpell
	{
		get
		{
			return _currentCreatingSpell;
		}
	}

	public Dictionary<int, SpellData> GetUserSpells
	{
		get
		{
			return _userSpells;
		}
	}

	private bool isCreatingSpell;
	private double lastProdTime;

	void Awake()
	{
		_spellsQueue = new Dictionary<SpellTypeID, List<SpellData>>();
		_userSpells = new Dictionary<int, SpellData>();
		// These two collections have no initializers at their declarations, so they exist only
		// after Awake has run.
		activeSpells = new List<SpellBase>();
		activeSpellCircles = new Dictionary<int, GameObject>();
		TouchOnEnemyField.OnSpellShoudBeSpawned += TouchOnEnemyField_OnSpellShoudBeSpawned;
		WarRegister.onWarWasEndedEvent += OnWarWasEnded;
	}

	/// <summary>
	/// Needs Awake to have run first, because it adds to _spellsQueue. The queue is not reset, so a
	/// second call appends again, and a repeated id for an owned spell makes Dictionary.Add throw.
	/// A null node leaves everything unchanged.
	/// </summary>
	public void Initialize(SimpleJSON.JSONNode node)
	{
		if (node != null)
		{
			_userSpells = new Dictionary<int, SpellData>();
			for (int i = 0; i < node.Count; i++)
			{
				SpellData spell;
				SpellTypeID spellTypeId = (SpellTypeID)node[i]["spell_id"].AsInt;
				// Whether production_timestamp is present decides the store: with it, the spell is
				// queued with that finish time; without it, the spell is owned and its production
				// time is 0.
				if (node[i]["production_timestamp"] != null)
				{
					spell = new SpellData(spellTypeId, node[i]["id"].AsInt, node[i]["production_timestamp"].AsDouble);
					if (!_spellsQueue.ContainsKey(spellTypeId))
					{
						_spellsQueue.Add(spellTypeId, new List<SpellData>());
					}

					_spellsQueue[spellTypeId].Add(spell);
				}
				else
				{
					spell = new SpellData(spellTypeId, node[i]["id"].AsInt, 0);
					_userSpells.Add(spell.SpellId, spell);
				}
			}
		}
	}

	public float GetUpdateSpellsCount
	{
		get
		{
			// Counts spell types that have queued spells, not the spells themselves: two queued
			// spells of one type give 1.
			return _spellsQueue.Count;
		}
	}
	/// <summary>
	/// reply initialise
	/// </summary>
	/// <param name="node">Node.</param>
	public void InitializeForReply(SimpleJSON.JSONNode node)
	{
		// Replaces only the owned store. Every spell gets production time 0 and the production
		// queue is left as it is.
		if (node != null)
		{
			_userSpells = new Dictionary<int, SpellData>();
			for (int i = 0; i < node.Count; i++)
			{
				SpellData spell;
				SpellTypeID spellTypeId = (SpellTypeID)node[i]["spell_id"].AsInt;
				spell = new SpellData(spellTypeId, node[i]["id"].AsInt, 0);
				// Replay spells are keyed by their type rather than their id, which lets
				// SpawnSpellByID find them by type number; a second spell of the same type shares
				// that entry.
				_userSpells[(int)spellTypeId] = spell;
			}
		}
	}

	void FixedUpdate()
	{
		// Effects tick only when at least 0.1 s of server time separates the two readings; the
		// reference time is refreshed on each tick.
		if (Math.Abs(SingletonMonoBehaviour<UserData>.Instance.serverTimestamp - _prevTimeForEffects) >= INTERVAL_EFFECTS)
		{
			_prevTimeForEffects = SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
			if (activeSpells != null && activeSpells.Count > 0)
			{
				// Ticks each non-null active spell once per effects interval rather than once per
				// physics step.
				for (int i = 0; i < activeSpells.Count; i++)
				{
					if (activeSpells[i] != null)
					{
						activeSpells[i].SpellTick();
					}
				}
			}
		}
	}

	void Update()
	{
		// раз в секунду проверяем необходимость сделать завершение
		if (Math.Abs(SingletonMonoBehaviour<UserData>.Instance.serverTimestamp - _prevTime) >= INTERVAL_CREATING_SPELLS)
		{
			_prevTime = SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
			// Limits the pass to choosing at most one current spell, and only when none is set
			// already.
			bool foundCurrent = false;
			if (_spellsQueue != null && _spellsQueue.Count > 0)
			{
				// Loops over a copy of the pairs because the callback can remove a type from
				// _spellsQueue during the loop. The inner lists are the live ones, which is why a
				// removal is followed by i--.
				foreach (var spellsItem in new List<KeyValuePair<SpellTypeID, List<SpellData>>>(_spellsQueue))
				{
					for (int i = 0; i < spellsItem.Value.Count; i++)
					{
						// Example: a queued spell with ProductionTime 100, read at server time
						// 101, asks the server to finish it. On success it is moved to the owned
						// store here. A spell that is not yet due reports false at once.
						spellsItem.Value[i].CheckNeedFinish((result, data) =>
						{
							if (result)
							{
								SpellTypeID spellType = data.SpellTypeId;
								spellsItem.Value.Remove(data);
								// The type entry is removed only once no queued spells of that
								// type remain.
								if (spellsItem.Value.Count == 0)
								{
									_spellsQueue.Remove(data.SpellTypeId);
								}
								// Steps back so that after Remove the loop increment lands on the
								// element that shifted into this index.
								i--;
								// Add throws if this id is already owned.
								_userSpells.Add(data.SpellId, data);
								if (onSpellCreateFinish != null)
								{
									onSpellCreateFinish(spellType, data.SpellId);
								}
							}
							else if (!foundCurrent && _currentCreatingSpell == null)
							{
								_currentCreatingSpell = spellsItem.Value[i];
								foundCurrent = true;
							}
						});
					}
				}
			}
			else
			{
				// With nothing queued there is nothing in production, so the current spell is
				// cleared.
				_currentCreatingSpell = null;
			}
		}
	}

	/// <summary>
	/// Запуск процесса создания нового заклинания
	/// </summary>
	public void StartCreateSpell(SpellTypeID spellTypeId)
	{
		// Nothing changes on a nonzero errorId. On success the spell is appended to its type's
		// queue with the production time the server returned, and the first registered spell
		// factory's animation is switched on.
		SingletonMonoBehaviour<ClientServerManager>.Instance.StartCreateSpell((int)spellTypeId, (errorId, spellId, productionTime) =>
		{
			if (errorId == 0)
			{
				List<Building> spellFactoryList = null;
				SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.SpellFactory, out spellFactoryList);
				if (spellFactoryList != null)
				{
					(spellFactoryList[0] as SpellFactory).RefreshAnimation(true);
				}
				SpellData spell = new SpellData(spellTypeId, spellId, productionTime);
				if (!_spellsQueue.ContainsKey(spellTypeId))
				{
					_spellsQueue.Add(spellTypeId, new List<SpellData>());
				}

				_spellsQueue[spellTypeId].Add(spell);
				if (onSpellCreateFinish != null)
				{
					onSpellCreateFinish(spellTypeId, spellId);
				}
			}
		});
	}

	/// <summary>
	/// Мгновенно завершить создание всех заклинаний
	/// </summary>
	public void InstantFinishCreateAllSpells(int cost, NetworkButton networkButton, Action<bool> callbackResult)
	{
		// callbackResult runs only on success. _currentCreatingSpell is not cleared here; the next
		// Update pass finds the queue empty and clears it.
		SingletonMonoBehaviour<ClientServerManager>.Instance.InstantFinishCreateAllSpells(cost, networkButton, (result) =>
		{
			if (!result.error.hasError)
			{
				List<Building> spellFactoryList = null;
				SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.SpellFactory, out spellFactoryList);
				if (spellFactoryList != null)
				{
					(spellFactoryList[0] as SpellFactory).RefreshAnimation(false);
				}
				foreach (KeyValuePair<SpellTypeID, List<SpellData>> spellsItem in _spellsQueue)
				{
					for (int i = 0; i < spellsItem.Value.Count; i++)
					{
						// Every queued spell becomes owned under its own id before the queue is
						// replaced with an empty dictionary.
						_userSpells.Add(spellsItem.Value[i].SpellId, spellsItem.Value[i]);
					}
				}
				_spellsQueue = new Dictionary<SpellTypeID, List<SpellData>>();
				callbackResult(true);
			}
		});
	}

	/// <summary>
	/// Отменить создание заклинания
	/// </summary>
	/// <param name="userSpellId">Id </param>
	public void CancelCreateSpell(int userSpellId, SpellTypeID spellTypeId)
	{
		SingletonMonoBehaviour<ClientServerManager>.Instance.CancelCreateSpell(userSpellId, (result) =>
		{
			if (!result.error.hasError)
			{
				List<Building> spellFactoryList = null;
				SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.SpellFactory, out spellFactoryList);
				if (spellFactoryList != null)
				{
					(spellFactoryList[0] as SpellFactory).RefreshAnimation(false);
				}
				// Removes only the first queued spell with this id. The empty-list check runs even
				// when no id matched.
				if (_spellsQueue.ContainsKey(spellTypeId))
				{
					List<SpellData> spells = _spellsQueue[spellTypeId];
					for (int i = 0; i < spells.Count; i++)
					{
						if (spells[i].SpellId == userSpellId)
						{
							spells.RemoveAt(i);
							break;
						}
					}
					if (spells.Count == 0)
					{
						_spellsQueue.Remove(spellTypeId);
					}
				}

				if (_currentCreatingSpell != null && _currentCreatingSpell.SpellId == userSpellId)
				{
					_currentCreatingSpell = null;
				}

				if (onSpellCancelFinish != null)
				{
					onSpellCancelFinish(spellTypeId);
				}
			}
		});
	}

	/// <summary>
	/// Resets the finish time of the queued spell with this id and makes it the current spell. If
	/// the type or id is not queued, nothing changes; the loop does not stop early, so the last
	/// match wins.
	/// </summary>
	public void UpdateNextModel(int userSpellId, SpellTypeID spellTypeId, double productionTimestamp)
	{
		if (_spellsQueue != null && _spellsQueue.ContainsKey(spellTypeId))
		{
			List<SpellData> spells = _spellsQueue[spellTypeId];
			if (spells != null)
			{
				for (int i = 0; i < spells.Count; i++)
				{
					if (spells[i].SpellId == userSpellId)
					{
						spells[i].ProductionTime = productionTimestamp;
						_currentCreatingSpell = spells[i];
					}
				}
			}
		}
	}

	public void ResetNextModel()
	{
		_currentCreatingSpell = null;
	}

	public SpellFactory GetSpellFactory()
	{
		// Uses the dictionary indexer, not TryGetValue, so there must already be a SpellFactory
		// key; an empty list gives null.
		List<Building> spellFactoryList = SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds[SceneBuilder.BuildingTypeID.SpellFactory];
		if (spellFactoryList.Count == 0)
		{
			return null;
		}
		return spellFactoryList[0] as SpellFactory;
	}

	public int GetUserSpellsCount()
	{
		return _userSpells.Count;
	}

	/// <summary>
	/// Получить разделенные по типу заклинания игрока
	/// </summary>
	/// <returns></returns>
	public Dictionary<SpellTypeID, List<SpellData>> GetUserSpellsByType()
	{
		// Builds new lists on every call. It returns null, not an empty dictionary, when nothing
		// is owned.
		if (_userSpells.Count > 0)
		{
			Dictionary<SpellTypeID, List<SpellData>> dictionary = new Dictionary<SpellTypeID, List<SpellData>>();
			foreach (var userSpellItem in _userSpells)
			{
				if (!dictionary.ContainsKey(userSpellItem.Value.SpellTypeId))
				{
					dictionary.Add(userSpellItem.Value.SpellTypeId, new List<SpellData>());
				}
				dictionary[userSpellItem.Value.SpellTypeId].Add(userSpellItem.Value);
			}
			return dictionary;
		}
		return null;
	}

	/// <summary>
	/// Selecting a spell arms the touch handler; DeselectSpell only lowers the flag and keeps
	/// selectedUserSpellInfo.
	/// </summary>
	public void SetActiveSpell(SpellData userSpellInfo)
	{
		selectedUserSpellInfo = userSpellInfo;
		hasSpellSelected = true;
	}

	public void DeselectSpell()
	{
		hasSpellSelected = false;
	}

	public bool hasSpellSelected;
	SpellData selectedUserSpellInfo;

	void TouchOnEnemyField_OnSpellShoudBeSpawned(Vector3 spawnPosition)
	{
		// Only a touch inside the map bounds casts, and only while a spell is selected.
		if (IsCanSpawn(spawnPosition) && hasSpellSelected)
		{
			SpawnSpell(spawnPosition);
		}
	}

	bool IsCanSpawn(Vector3 spawnPosition)
	{
		// Accepts x in [0, MAP_SIZE_X) and z in [0, MAP_SIZE_Z) and ignores y; for example, x
		// equal to MAP_SIZE_X is rejected.
		if ((spawnPosition.x < ConstConfig.MAP_SIZE_X && spawnPosition.x >= 0) && (spawnPosition.z < ConstConfig.MAP_SIZE_Z && spawnPosition.z >= 0))
		{
			return true;
		}
		return false;
	}

	private List<SpellBase> activeSpells;
	private Dictionary<int, GameObject> activeSpellCircles;

	void SpawnSpell(Vector3 spawnPosition)
	{
		// The circle is registered under the spell id before the server request, so repeat taps
		// with the same spell are ignored until FinishSpell removes it.
		if (selectedUserSpellInfo == null || activeSpellCircles.ContainsKey(selectedUserSpellInfo.SpellId))
		{
			return;
		}
		GameObject spellCircle = CreateSpellCircle(spawnPosition);
		activeSpellCircles.Add(selectedUserSpellInfo.SpellId, spellCircle);
		SpellBase spell = null;
		// Recorded before the server answers, so GetSelectedSpellId reflects the attempt even if
		// the server rejects it.
		_lastCreatedSpellId = selectedUserSpellInfo.SpellTypeId;
		// Captured so that the callback uses the spell chosen at tap time, even if the selection
		// changes before the reply.
		SpellData spellInfo = selectedUserSpellInfo;
		// Coordinates and war time are truncated to int for the request. The circle stays hidden
		// until the server answers with errorId 0.
		SingletonMonoBehaviour<ClientServerManager>.Instance.FightRemoveSpell(selectedUserSpellInfo.SpellId, WarRegister.warResult.opponentId,
			(int)spawnPosition.x, (int)spawnPosition.z, (int)WarRegister.Instance.warLifeSeconds, 1, errorId =>
			{
				if (errorId == 0)
				{
					spellCircle.SetActive(true);
					if (spellInfo.SpellTypeId == SpellTypeID.RejuvenatingWind)
					{
						spell = new SpellRejuvenatingWind(spawnPosition, spellInfo, spellCircle);
					}
					else if (spellInfo.SpellTypeId == SpellTypeID.SmokeBomb)
					{
						spell = new SpellSmokeBomb(spawnPosition, spellInfo, spellCircle);
					}
					else if (spellInfo.SpellTypeId == SpellTypeID.Ferocity)
					{
						spell = new SpellFerocity(spawnPosition, spellInfo, spellCircle);
					}
					else if (spellInfo.SpellTypeId == SpellTypeID.Protection)
					{
						spell = new SpellProtection(spawnPosition, spellInfo, spellCircle);
					}
					else if (spellInfo.SpellTypeId == SpellTypeID.CannonBarrage)
					{
						spell = new SpellCannonBarrage(spawnPosition, spellInfo, spellCircle);
					}
					else if (spellInfo.SpellTypeId == SpellTypeID.DrunkenRage)
					{
						spell = new SpellDrunkenRage(spawnPosition, spellInfo, spellCircle);
					}
					else if (spellInfo.SpellTypeId == SpellTypeID.Rally)
					{
						spell = new SpellRally(spawnPosition, spellInfo, spellCircle);
					}
					else if (spellInfo.SpellTypeId == SpellTypeID.XMarksTheSpot)
					{
						spell = new SpellRally(spawnPosition, spellInfo, spellCircle);
					}
					if (spell != null)
					{
						Sounds.Spell_ActivationSound();
						activeSpells.Add(spell);
						// After casting, the next owned spell of the same type is selected
						// automatically, so the player can cast again at once; when none is left,
						// the spell is deselected.
						_userSpells.Remove(spellInfo.SpellId);
						WarUnitHUD.Instance.UpdatePanel();
						SpellData spellDataDouble = GetFirstUserSpellByType(spellInfo.SpellTypeId);
						if (spellDataDouble != null)
						{
							SetActiveSpell(spellDataDouble);
						}
						else
						{
							DeselectSpell();
						}

						// The first successful cast starts the war if it has not started yet.
						if (!SingletonMonoBehaviour<WarController>.Instance.warWasStarted)
						{
							SingletonMonoBehaviour<WarController>.Instance.WarWasStarted();
						}
					}

				}
			});
	}

	public void SpawnSpellByID(int spellId, Vector3 spawnPosition)
	{
		// Here spellId is a type number, which matches the type-keyed store built by
		// InitializeForReply. There is no server call or bounds check, and selectedUserSpellInfo
		// must be found because CreateSpellCircle reads its Data.
		_userSpells.TryGetValue(spellId, out selectedUserSpellInfo);
		GameObject spellCircle = CreateSpellCircle(spawnPosition);
		if (!activeSpellCircles.ContainsKey(spellId))
		{
			activeSpellCircles.Add(spellId, spellCircle);
		}
		SpellBase spell = null;
		// The id is stored as a type because this path treats spell ids as type numbers.
		_lastCreatedSpellId = (SpellTypeID)spellId;
		spellCircle.SetActive(true);
		if (spellId == (int)SpellTypeID.RejuvenatingWind)
		{
			spell = new SpellRejuvenatingWind(spawnPosition, selectedUserSpellInfo, spellCircle);
		}
		else if (spellId == (int)SpellTypeID.SmokeBomb)
		{
			spell = new SpellSmokeBomb(spawnPosition, selectedUserSpellInfo, spellCircle);
		}
		else if (spellId == (int)SpellTypeID.Ferocity)
		{
			spell = new SpellFerocity(spawnPosition, selectedUserSpellInfo, spellCircle);
		}
		else if (spellId == (int)SpellTypeID.Protection)
		{
			spell = new SpellProtection(spawnPosition, selectedUserSpellInfo, spellCircle);
		}
		else if (spellId == (int)SpellTypeID.CannonBarrage)
		{
			spell = new SpellCannonBarrage(spawnPosition, selectedUserSpellInfo, spellCircle);
		}
		else if (spellId == (int)SpellTypeID.DrunkenRage)
		{
			spell = new SpellDrunkenRage(spawnPosition, selectedUserSpellInfo, spellCircle);
		}
		else if (spellId == (int)SpellTypeID.Rally)
		{
			spell = new SpellRally(spawnPosition, selectedUserSpellInfo, spellCircle);
		}
		else if (spellId == (int)SpellTypeID.XMarksTheSpot)
		{
			spell = new SpellRally(spawnPosition, selectedUserSpellInfo, spellCircle);
		}
		if (spell != null)
		{
			Sounds.Spell_ActivationSound();
			activeSpells.Add(spell);
			_userSpells.Remove(selectedUserSpellInfo.SpellId);
			if (!SingletonMonoBehaviour<WarController>.Instance.warWasStarted)
			{
				SingletonMonoBehaviour<WarController>.Instance.WarWasStarted();
			}
		}
	}

	public void FinishSpell(int spellId, SpellBase spell)
	{
		// Removing the spell stops its ticks. The circle is looked up by spell id, and an unknown
		// id leaves the circles unchanged.
		activeSpells.Remove(spell);
		GameObject spellCircle = null;
		activeSpellCircles.TryGetValue(spellId, out spellCircle);
		if (spellCircle != null)
		{
			Destroy(spellCircle);
		}
		activeSpellCircles.Remove(spellId);
	}

	void OnDestroy()
	{
		TouchOnEnemyField.OnSpellShoudBeSpawned -= TouchOnEnemyField_OnSpellShoudBeSpawned;
	}

	GameObject CreateSpellCircle(Vector3 spawnPosition)
	{
		// Loads the prefab for the selected spell; for example, static id 3 gives index 2,
		// "Spells/SpellFerocity". It is spawned inactive at the position, and the caller decides
		// when to show it.
		GameObject go = Instantiate(Resources.Load("Spells/" + spellNames[selectedUserSpellInfo.Data.id - 1]) as GameObject);
		go.transform.position = spawnPosition;
		go.SetActive(false);
		return go;
	}

	private SpellTypeID _lastCreatedSpellId;
	public SpellTypeID GetSelectedSpellId()
	{
		return _lastCreatedSpellId;
	}

	private void OnWarWasEnded()
	{
		// Each active spell is force-finished, and then the list is replaced with a new empty one;
		// activeSpellCircles is not touched here.
		for (int i = 0; i < activeSpells.Count; i++)
		{
			if (activeSpells[i] != null)
			{
				activeSpells[i].ForceFinishSpell();
			}
		}
		activeSpells = new List<SpellBase>();
	}

	/// <summary>
	/// Получить первое заклинание этого типа, если таких нет, то null
	/// </summary>
	/// <param name="type"></param>
	/// <returns></returns>
	public SpellData GetFirstUserSpellByType(SpellTypeID type)
	{
		// Returns the first match in the dictionary's enumeration order, or null when nothing of
		// that type is owned.
		if (_userSpells.Count > 0)
		{
			foreach (var userSpellItem in _userSpells)
			{
				if (userSpellItem.Value.SpellTypeId == type)
				{
					return userSpellItem.Value;
				}
			}
			return null;
		}
		return null;
	}
}

/// <summary>
/// ProductionTime is the server timestamp when production ends; 0 marks a spell that is not in
/// production. Data is looked up from static data by type number when the object is built.
/// </summary>
public class SpellData
{
	public SpellTypeID SpellTypeId;
	public int SpellId;
	public double ProductionTime;
	public SpellsStaticData Data;

	public SpellData(SpellTypeID spellTypeId, int spellId, double productionTime)
	{
		SpellTypeId = spellTypeId;
		SpellId = spellId;
		ProductionTime = productionTime;
		Data = SingletonMonoBehaviour<StaticData>.Instance.GetSpellDataForId((int)spellTypeId);
	}

	public void CheckNeedFinish(Action<bool, SpellData> callbackResult)
	{
		// A spell is due only with a positive ProductionTime that the server time has reached, so
		// owned spells with 0 are never sent to the server. The result reaches callbackResult
		// synchronously when the spell is not due, and through the server callback otherwise.
		if (SingletonMonoBehaviour<UserData>.Instance.serverTimestamp >= ProductionTime && ProductionTime > 0)
		{
			SingletonMonoBehaviour<ClientServerManager>.Instance.FinishCreateSpell(SpellId, null, result =>
			{
				if (!result.error.hasError)
				{
					List<Building> spellFactoryList = null;
					SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.SpellFactory, out spellFactoryList);
					if (spellFactoryList != null)
					{
						(spellFactoryList[0] as SpellFactory).RefreshAnimation(false);
					}
					callbackResult(true, this);
				}
				else
				{
					callbackResult(false, this);
				}
			});
		}
		else
		{
			callbackResult(false, this);
		}
	}
}
