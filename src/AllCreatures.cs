/// <summary>
/// Builds a grid of display figures, one for each monster type in the dungeon, under this object,
/// in both edit mode and play mode. Enabling starts the MakeMonsters coroutine. It copies and sorts
/// the dungeon's monster types and spawns each type that is not excluded. It then strips each
/// figure's behaviour components, hides it and parents it here. Every spawned object is kept in
/// `generated`, and OnDisable destroys and clears them, so each disable and enable cycle rebuilds
/// the grid.
/// </summary>
[System.Serializable]
[UnityEngine.ExecuteInEditMode]
public class AllCreatures : UnityEngine.MonoBehaviour {
	public UnityEngine.Vector3 startPos;
	public UnityEngine.Vector2 spacing;
	public int columns;
	public bool dead;
	public bool equipped;
	public bool vertical;
	public System.String[] exclude;
	/// <summary>
	/// Not serialized, so it is rebuilt on every run of MakeMonsters.
	/// </summary>
	[System.NonSerialized] public MonsterType[] types;
	public bool xyzSizeGizmo;
	private Dungeon dungeon;
	/// <summary>
	/// Grows by one entry for each figure spawned; OnDisable destroys these and sets it back to
	/// null.
	/// </summary>
	private UnityEngine.GameObject[] generated;

	public AllCreatures ()
	{
		startPos = new UnityEngine.Vector3(-4,0,-4);
		spacing = new UnityEngine.Vector2(2, 3);
		columns = 5;
		xyzSizeGizmo = true;
	}

	public virtual void SetHideFlagsRecursively (UnityEngine.GameObject go, UnityEngine.HideFlags hf)
	{
		go.hideFlags = hf;
		foreach (UnityEngine.Transform child in go.transform) {
			 SetHideFlagsRecursively(child.gameObject, hf);
		}
	}

	public virtual void DestroyImmediateRecursively (UnityEngine.GameObject go)
	{
		foreach (UnityEngine.Transform child in go.transform) {
			 DestroyImmediateRecursively(child.gameObject);
		}
		UnityEngine.Object.DestroyImmediate(go);
	}

	public virtual void OnDisable ()
	{
		if (generated!=null) {
			foreach (var go in generated) {
				DestroyImmediateRecursively(go);
			}
			generated = null;
		}
	}

	public virtual void OnEnable ()
	{
		StartCoroutine_Auto(MakeMonsters());
	}

	/// <summary>
	/// Sort comparison: race first, then level, then name; two monsters of the same race and level
	/// are ordered by name, and same-race types end up next to each other in the sorted array.
	/// </summary>
	public virtual int ByRace (MonsterType a, MonsterType b)
	{
		var race = (a.race as System.IComparable).CompareTo(b.race);
		if (race!=0) return race;
		var level = a.level.CompareTo(b.level);
		if (level!=0) return level;
		return a.name.CompareTo(b.name);
	}

	public virtual System.Collections.IEnumerator MakeMonsters ()
	{
		if (UnityEngine.Application.isPlaying) {
			// In play mode it waits one frame at a time until the dungeon singleton exists; in
			// edit mode it looks up the object named "Dungeon" straight away.
			while (!Dungeon.instance) {
				yield return null;
			}
			dungeon = Dungeon.instance;
		} else {
			dungeon = UnityEngine.GameObject.Find("Dungeon").GetComponent<Dungeon>();
		}
		var rnd = RandomStream.TimeDependent();
		var pos = startPos;
		var column = 0;
		types = new MonsterType[dungeon.monsterTypes.Length];
		// Sorting a copy leaves the order of the dungeon's own array unchanged.
		System.Array.Copy(dungeon.monsterTypes, types, types.Length);
		System.Array.Sort(types, ByRace);
		generated = new UnityEngine.GameObject[0];
		for (var i=0; i<types.Length; ++i) {
			var type = types[i];
			// Skipped types never reach the position update below, so they leave no gap in the
			// grid.
			if (System.Array.IndexOf(exclude, type.name)>=0) continue;
			if (type.name.StartsWith("_")) continue;
			UnityEngine.GameObject go = null;
			if (UnityEngine.Application.isPlaying) {
				go = type.Generate(transform.TransformPoint(pos), rnd, equipped && UnityEngine.Application.isPlaying).gameObject;
			} else {
				var prefab = type.GetPrefab();
				if (!prefab) UnityEngine.Debug.LogError("No prefab for "+type.name);
				go = UnityEngine.Object.Instantiate(prefab, transform.TransformPoint(pos), UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
			}
			var creature = go.GetComponent<Creature>();
			var ani = (go.GetComponentInChildren(typeof(UnityEngine.Animation)) as UnityEngine.Animation);
			if (ani) {
				if (UnityEngine.Application.isPlaying) {
					ani.Play();
				} else {
					// Edit mode samples "idle", or "fly" when there is no idle clip, a quarter of
					// the way through, which poses the model without playing the clip.
					var walk = "idle";
					if (!ani[walk]) walk = "fly";
					if (ani[walk]) {
						ani[walk].normalizedTime = 0.25f;
						ani[walk].enabled = true;
						ani.Sample();
					} else UnityEngine.Debug.LogError("No idle for "+go.name, go);
				}
			}
			// The ragdoll coroutine is started before the Creature component is destroyed below.
			if (dead && UnityEngine.Application.isPlaying) StartCoroutine_Auto(creature.Ragdollize(UnityEngine.Vector3.zero));
			// Removing Item, IK, Creature and MonsterAI leaves an inert model; unless dead, item
			// rigidbodies are made kinematic so they stay in place on the figure.
			foreach (var item in creature.GetComponentsInChildren<Item>()) {
				if (!dead) item.GetComponent<UnityEngine.Rigidbody>().isKinematic = true;
				UnityEngine.Object.DestroyImmediate(item);
			}
			var ik = go.GetComponent<IK>();
			if (ik) UnityEngine.Object.DestroyImmediate(ik);
			UnityEngine.Object.DestroyImmediate(creature);
			UnityEngine.Object.DestroyImmediate(go.GetComponent<MonsterAI>());
			// HideAndDontSave keeps these generated objects out of the hierarchy view and out of
			// saved scenes.
			SetHideFlagsRecursively(go, UnityEngine.HideFlags.HideAndDontSave);
			go.transform.parent = transform;
			System.Array.Resize(ref generated, generated.Length + 1);
			generated[generated.Length - 1] = go;
			// The last type is excluded from this step so types[i+1] stays in range. A row wraps
			// when column exceeds columns, so columns=5 gives six figures per row. With columns=0
			// it wraps whenever the next type's race differs. New rows step along y if vertical,
			// otherwise along z.
			if (i<types.Length-1) {
				++column;
				pos.x += spacing.x;
				if (columns==0 ? types[i+1].race!=type.race : column>columns) {
					column = 0;
					pos.x = startPos.x;
					if (vertical) pos.y += spacing.y;
					else pos.z += spacing.y;
				}
			}
		}
		yield return null;
	}
}
