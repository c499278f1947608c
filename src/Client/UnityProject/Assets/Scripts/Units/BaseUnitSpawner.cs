/*
 * Spawns a team's units and towers. Each public unit spawn method picks a prefab, choosing the
 * male or female variant by flag. It then calls CreateEx on TNet or PFTNet, whichever
 * BGUtilities.GetNetImpl selects, passing a fixed RCC id from 20 to 25. The matching static
 * handler finds the spawner for the sent side, sets currentSpawnType and calls SpawnUnit; the
 * ApplyAdditionalInfo override then records that type on the unit, gives it a random ring offset
 * around the base and deploys it. Rally points and outposts are towers built through BuildTower,
 * which also moves the highlight markers. currentSpawnType is shared state and must be set right
 * before each spawn.
 */
using UnityEngine;

public class BaseUnitSpawner : UnitSpawner {
	/// <summary>
	/// Layer indices applied by AssignLayers, one troop layer and one building layer per side.
	/// </summary>
	public int player1TroopLayer;
	public int player2TroopLayer;
	public int player1Building;
	public int player2Building;
	
	//world space position offset for units spawned.
	public Vector3 spawnOffset;
	/// <summary>
	/// Used twice in ApplyAdditionalInfo: the spawn ring starts this far outside baseRange and is
	/// this wide.
	/// </summary>
	public float offsetRadius = 1f;
	
	/// <summary>
	/// Reference to the current spawn type.
	/// </summary>
	private UnitTypesEnum currentSpawnType;

	/// <summary>
	/// currentHighlight follows CurrentRallyPoint and autoHighlight follows AutoDeployPoint; both
	/// are set from outside and may be null.
	/// </summary>
	public GameObject currentHighlight { get; set; }
	public GameObject autoHighlight { get; set; }
	
	/// <summary>
	/// Heli prefab.
	/// </summary>
	public GameObject heliPrefab;
	
	/// <summary>
	/// Tank prefab.
	/// </summary>
	public GameObject tankPrefab;
	
	/// <summary>
	/// Brute prefab.
	/// </summary>
	public GameObject bruteMPrefab;
	/// <summary>
	/// Female variants are used when spawnMale is false, both in the public spawn methods and in
	/// their handlers.
	/// </summary>
	public GameObject bruteFPrefab;
	
	/// <summary>
	/// Scout prefab.
	/// </summary>
	public GameObject scoutMPrefab;
	public GameObject scoutFPrefab;
	
	/// <summary>
	/// Sabo prefab.
	/// </summary>
	public GameObject saboMPrefab;
	public GameObject saboFPrefab;
	
	/// <summary>
	/// Tech prefab.
	/// </summary>
	public GameObject techMPrefab;
	public GameObject techFPrefab;
	
	/// <summary>
	/// The rally point prefab.
	/// </summary>
	public GameObject rallyPointPrefab;

	/// <summary>
	/// Both points start as this base's own GameObject, set in Start.
	/// </summary>
	public GameObject CurrentRallyPoint { get; protected set; }
    public GameObject AutoDeployPoint { get; protected set; }

    public GameObject towerPrefab;

	/// <summary>
	/// Added to the requested position in PlaceRallyPoint and its handler, but not for outposts.
	/// </summary>
	public Vector3 rallyPointOffset;

    public Collider BaseCollider;

    /// <summary>
    /// Radius of BaseCollider used for spawn offsets; it stays 0 when the collider is not a sphere,
    /// capsule or box.
    /// </summary>
    private float baseRange;

    void Start()
    {
        baseRange = 0f;
        AssignCurrentRallyPoint(gameObject);
        AssignAutoDeployPoint(gameObject);

        // Each check runs only while baseRange is still 0, so the first collider type that matches
        // sets it.
        if (baseRange == 0f)
        {
            SphereCollider sphereCollider = BaseCollider as SphereCollider;
            if (sphereCollider)
            {
                baseRange = sphereCollider.radius;
            }
        }
        if (baseRange == 0f)
        {
            CapsuleCollider capsuleCollider = BaseCollider as CapsuleCollider;
            if (capsuleCollider)
            {
                baseRange = capsuleCollider.radius;
            }
        }
        if (baseRange == 0f)
        {
            BoxCollider boxCollider = BaseCollider as BoxCollider;
            if (boxCollider)
            {
                // A box uses its full x size scaled by local x scale; for example, size 4 at scale
                // 2 gives 8. Sphere and capsule radii are used unscaled.
                baseRange = boxCollider.size.x * boxCollider.transform.localScale.x;
            }
        }
    }

	protected override Vector3 GenerateSpawnLocation(Vector3 position)
    {
		// The position is used unchanged; units are scattered through myOffset instead.
		Vector3 returnPos = position;
		return returnPos;
	}

    /// <summary>
    /// Returns a random point on the XZ plane within the ring between minRadius and range. Taking
    /// the square root of a uniform squared radius spreads points evenly over the ring's area; for
    /// example, minRadius 3 and range 4 sample from 9 to 16, giving a distance from 3 to 4.
    /// </summary>
    private Vector3 CalculateOffset(float range, float minRadius)
    {
        float theta = Random.Range(0f, 1f) * Mathf.PI * 2;
        float dist = -1;
        // Generate a random radius while ensuring it is larger than the minimum
        while (dist < minRadius)
        {
            // Mathf.Max keeps dist at least minRadius, so the loop body runs once, replacing the
            // -1 start value.
            dist = Mathf.Max(minRadius, Mathf.Sqrt(Random.Range(minRadius * minRadius, range * range)));
        }

        float x = dist * Mathf.Cos(theta);
        float z = dist * Mathf.Sin(theta);

        return new Vector3(x, 0f, z);
    }

    /// <summary>
    /// Tags Base, Outpost and Rally Point get the side's building layer, and Player, Aerial and
    /// Armor get its troop layer; other tags or sides leave the layer unchanged. The side comes
    /// from this spawner's team, not from the instance.
    /// </summary>
    public override void AssignLayers(GameObject instance)
	{
		Sides side = myUnitInfo.MyTeam.getSide();
		
		switch(instance.tag)
		{
		case "Base":
		case "Outpost":
		case "Rally Point":
			//assign the right layer
			switch(side)
			{
			case Sides.PLAYER_1:
				SetLayer(instance, player1Building);
			break;
			case Sides.PLAYER_2:
				SetLayer(instance, player2Building);
			break;
			}
		break;
		case "Player":
		case "Aerial":
		case "Armor":
			//assign the right layer
			switch(side)
			{
			case Sides.PLAYER_1:
				SetLayer(instance, player1TroopLayer);
			break;
			case Sides.PLAYER_2:
				SetLayer(instance, player2TroopLayer);
				break;
			}
			break;
		}
	}
	
    protected override void ApplyAdditionalInfo(GameObject instance)
    {
		base.ApplyAdditionalInfo(instance);
		UnitInfo unitInfo = instance.GetComponent<UnitInfo>();
		// Takes whatever currentSpawnType holds, so callers set it before SpawnUnit.
		unitInfo.unitTypeEnum = currentSpawnType;

        float range = baseRange;
        // For example, baseRange 5 and offsetRadius 1 give minRadius 6 and range 7, placing the
        // unit 6 to 7 units from the base centre.
        float minRadius = range + offsetRadius;
        range = minRadius + offsetRadius;
        unitInfo.myOffset = CalculateOffset(range, minRadius);

		StationAndDeployUnits stationDeploy = GetComponent<StationAndDeployUnits>();
		if (stationDeploy)
		{
            // Deploys only when a StationAndDeployUnits component is present, sending the unit to
            // AutoDeployPoint.
            stationDeploy.DeployUnits(new GameObject[] { instance }, AutoDeployPoint, false);
		}
    }
	
	public void SpawnHelicopter(Vector3 position)
	{
        // Hard-coded RCC for Photon
        if (BGUtilities.GetNetImpl() == BGUtilities.TNET_IMPLEMENTATION)
        {
            // Both libraries use the same id, so either one dispatches to SpawnHelicopterRCC with
            // prefab, position and side as its arguments.
            TNManager.CreateEx(20, true, heliPrefab, position, MyTeam.teamSide);
        }
        else
        {
            PFTNManager.CreateEx(20, true, heliPrefab, position, MyTeam.teamSide);
        }
	}

	//RCC objects
	//Kind of tricky here. Since we can't use C# Action<> we can't spawn universal RCCs, so every spawn method needs its own RCC.
	[TNet.RCC(20)]
	[PFTNet.RCC(20)]
	private static GameObject SpawnHelicopterRCC (GameObject prefab, Vector3 position, Sides teamSide)
	{
		// The handler is static, so it finds the spawner for the sent side rather than using this
		// instance.
		BaseUnitSpawner spawner = Team.GetTeamSpawner(teamSide);
		// Set before SpawnUnit so ApplyAdditionalInfo records the unit as a helicopter.
		spawner.currentSpawnType = UnitTypesEnum.Heli;
		return spawner.SpawnUnit(prefab, position, true);
	}

	public void SpawnTank(Vector3 position)
	{
        // Hard-coded RCC for Photon
        if (BGUtilities.GetNetImpl() == BGUtilities.TNET_IMPLEMENTATION)
        {
            TNManager.CreateEx(21, true, tankPrefab, position, MyTeam.teamSide);
        }
        else
        {
            PFTNManager.CreateEx(21, true, tankPrefab, position, MyTeam.teamSide);
        }
	}
	
	[PFTNet.RCC(21)]
	[TNet.RCC(21)]
	private static GameObject SpawnTankRCC (GameObject prefab, Vector3 position, Sides teamSide)
	{
		BaseUnitSpawner spawner = Team.GetTeamSpawner(teamSide);
		spawner.currentSpawnType = UnitTypesEnum.Tank;
		return spawner.SpawnUnit(prefab, position, true);
	}
	//make the TNC call so it gets spawned generally, only sorta generic.
	public void SpawnBrute(Vector3 position, bool spawnMale)
	{
		//select gender by what function is passed in.
		GameObject selectGenderPrefab = null;
		if(spawnMale)
		{
			selectGenderPrefab = bruteMPrefab;
		}
		else
		{
            selectGenderPrefab = bruteFPrefab;
        }

        // Hard-coded RCC for Photon
        if (BGUtilities.GetNetImpl() == BGUtilities.TNET_IMPLEMENTATION)
        {
            // spawnMale is sent along so the handler can choose the type and the offset.
            TNManager.CreateEx(22, true, selectGenderPrefab, position, MyTeam.teamSide, spawnMale);
        }
        else
        {
            PFTNManager.CreateEx(22, true, selectGenderPrefab, position, MyTeam.teamSide, spawnMale);
        }
    }

	[PFTNet.RCC(22)]
	[TNet.RCC(22)]
	private static GameObject SpawnBruteRCC (GameObject prefab, Vector3 position, Sides teamSide, bool spawnMale)
	{

		BaseUnitSpawner spawner = Team.GetTeamSpawner(teamSide);
		// The handler uses the spawner's own prefab for the chosen gender rather than the prefab
		// argument. Males are shifted one unit left and females one unit right.
		if (spawnMale)
		{
			spawner.currentSpawnType = UnitTypesEnum.BruteM;
			//create offset so they don't spawn on top of each other.
			return spawner.SpawnUnit(spawner.bruteMPrefab, position + Vector3.left, true);
		}
		else
		{
			spawner.currentSpawnType = UnitTypesEnum.BruteF;
			return spawner.SpawnUnit(spawner.bruteFPrefab, position + Vector3.right, true);
		}
			
	}

	public void SpawnScout(Vector3 position, bool spawnMale)
	{
		//select gender by what function is passed in.
		GameObject selectGenderPrefab = null;
		if(spawnMale)
		{
			selectGenderPrefab = scoutMPrefab;
		}
		else
		{
			selectGenderPrefab = scoutFPrefab;
        }

        // Hard-coded RCC for Photon
        if (BGUtilities.GetNetImpl() == BGUtilities.TNET_IMPLEMENTATION)
        {
            TNManager.CreateEx(23, true, selectGenderPrefab, position, MyTeam.teamSide, spawnMale);
        }
        else
        {
            PFTNManager.CreateEx(23, true, selectGenderPrefab, position, MyTeam.teamSide, spawnMale);
        }
    }

	[TNet.RCC(23)]
	[PFTNet.RCC(23)]
	private static GameObject SpawnScoutRCC (GameObject prefab, Vector3 position, Sides teamSide, bool spawnMale)
	{
		BaseUnitSpawner spawner = Team.GetTeamSpawner(teamSide);
		if (spawnMale)
		{
			spawner.currentSpawnType = UnitTypesEnum.ScoutM;
			//create offset so they don't spawn on top of each other.
			return spawner.SpawnUnit(spawner.scoutMPrefab, position + Vector3.left, true);
		}
		else
		{
			spawner.currentSpawnType = UnitTypesEnum.ScoutF;
			return spawner.SpawnUnit(spawner.scoutFPrefab, position + Vector3.right, true);
		}
	}
	
	public void SpawnSabo(Vector3 position, bool spawnMale)
	{
		//select gender by what function is passed in.
		GameObject selectGenderPrefab = null;
		if(spawnMale)
		{
			selectGenderPrefab = saboMPrefab;
		}
		else
		{
			selectGenderPrefab = saboFPrefab;
        }

        // Hard-coded RCC for Photon
        if (BGUtilities.GetNetImpl() == BGUtilities.TNET_IMPLEMENTATION)
        {
            TNManager.CreateEx(24, true, selectGenderPrefab, position, MyTeam.teamSide, spawnMale);
        }
        else
        {
            PFTNManager.CreateEx(24, true, selectGenderPrefab, position, MyTeam.teamSide, spawnMale);
        }
    }

	[TNet.RCC(24)]
	[PFTNet.RCC(24)]
	private static GameObject SpawnSaboRCC (GameObject prefab, Vector3 position, Sides teamSide, bool spawnMale)
	{
		BaseUnitSpawner spawner = Team.GetTeamSpawner(teamSide);
		if (spawnMale)
		{
			spawner.currentSpawnType = UnitTypesEnum.SaboM;
			//create offset so they don't spawn on top of each other.
			return spawner.SpawnUnit(spawner.saboMPrefab, position + Vector3.left, true);
		}
		else
		{
			spawner.currentSpawnType = UnitTypesEnum.SaboF;
			return spawner.SpawnUnit(spawner.saboFPrefab, position + Vector3.right, true);
		}
	}
	public void SpawnTech(Vector3 position, bool spawnMale)
	{
		//select gender by what function is passed in.
		GameObject selectGenderPrefab = null;
		if(spawnMale)
		{
			selectGenderPrefab = techMPrefab;
		}
		else
		{
			selectGenderPrefab = techFPrefab;
        }

        // Hard-coded RCC for Photon
        if (BGUtilities.GetNetImpl() == BGUtilities.TNET_IMPLEMENTATION)
        {
            TNManager.CreateEx(25, true, selectGenderPrefab, position, MyTeam.teamSide, spawnMale);
        }
        else
        {
            PFTNManager.CreateEx(25, true, selectGenderPrefab, position, MyTeam.teamSide, spawnMale);
        }
    }

	[PFTNet.RCC(25)]
	[TNet.RCC(25)]
	private static GameObject SpawnTechRCC (GameObject prefab, Vector3 position, Sides teamSide, bool spawnMale)
	{
		BaseUnitSpawner spawner = Team.GetTeamSpawner(teamSide);
		if (spawnMale)
		{
			spawner.currentSpawnType = UnitTypesEnum.TechM;
			//create offset so they don't spawn on top of each other.
			return spawner.SpawnUnit(spawner.techMPrefab, position + Vector3.left, true);
		}
		else
		{
			spawner.currentSpawnType = UnitTypesEnum.TechF;
			return spawner.SpawnUnit(spawner.techFPrefab, position + Vector3.right, true);
		}
	}

    /// <summary>
    /// Builds locally rather than through CreateEx. When BuildTower returns null, the current rally
    /// point (and the auto-deploy point if requested) becomes null and its highlight is hidden.
    /// </summary>
    public GameObject PlaceRallyPoint(Vector3 position, bool assignAutoDeploy)
    {
        currentSpawnType = UnitTypesEnum.RallyPoint;
        GameObject tower = BuildTower(currentSpawnType, position + rallyPointOffset);
        AssignCurrentRallyPoint(tower);

        if (assignAutoDeploy)
        {
            AssignAutoDeployPoint(tower);
        }
        return tower;
	}

	/// <summary>
	/// Does the same as PlaceRallyPoint for the spawner of the given side; the prefab argument is
	/// not used.
	/// </summary>
	[TNet.RCC(26)]
	[PFTNet.RCC(26)]
	private static GameObject PlaceRallyPointRCC (GameObject prefab, Vector3 position, Sides teamSide, bool assignAutoDeploy)
	{
		BaseUnitSpawner spawner = Team.GetTeamSpawner(teamSide);
        spawner.currentSpawnType = UnitTypesEnum.RallyPoint;
        GameObject tower = spawner.BuildTower(spawner.currentSpawnType, position + spawner.rallyPointOffset);
		spawner.AssignCurrentRallyPoint(tower);

        if (assignAutoDeploy)
        {
            spawner.AssignAutoDeployPoint(tower);
        }
        return tower;
    }

    /// <summary>
    /// An outpost becomes the current rally point but never the auto-deploy point.
    /// </summary>
    public GameObject BuildOutpost(Vector3 position) 
    {
        currentSpawnType = UnitTypesEnum.Outpost;
        GameObject tower = BuildTower(currentSpawnType, position);
        
        AssignCurrentRallyPoint(tower);
        return tower;
	}
	
	[TNet.RCC(27)]
	[PFTNet.RCC(27)]
	private static GameObject BuildOutpostRCC (GameObject prefab, Vector3 position, Sides teamSide)
	{
		BaseUnitSpawner spawner = Team.GetTeamSpawner(teamSide);
		spawner.currentSpawnType = UnitTypesEnum.Outpost;
		GameObject tower = spawner.BuildTower(spawner.currentSpawnType, position);

		spawner.AssignCurrentRallyPoint(tower);
        return tower;
	}

    /// <summary>
    /// Returns null when RuleController refuses the type for this team. Otherwise every tower type
    /// is made from towerPrefab, converted by ChangeTower, and then layered by its tag.
    /// </summary>
    public GameObject BuildTower(UnitTypesEnum type, Vector3 position) 
    {
        GameObject tower = null;
        currentSpawnType = type;

		if(RuleController.Instance.CanUnitBeSpawned(currentSpawnType, MyTeam))
        {
			tower = SpawnUnit(towerPrefab, position, true);
			tower.GetComponent<ChangeTower>().ChangeTowerTo(type);
			AssignLayers(tower);
        }
        
        return tower;
	}

	/// <summary>
	/// Stores any value, including null; null hides the highlight instead of moving it.
	/// </summary>
	public void AssignCurrentRallyPoint(GameObject rally)
    {
		CurrentRallyPoint = rally;

		if(CurrentRallyPoint != null)
		{
			//move the highlight over the current rally point.
			if(currentHighlight != null)
			{
				currentHighlight.SetActive(true);
				currentHighlight.transform.position = CurrentRallyPoint.transform.position;
			}
        }
		else
		{
			if(currentHighlight != null)
			{
				currentHighlight.SetActive(false);
			}
		}
	}

    /// <summary>
    /// Works like AssignCurrentRallyPoint, but uses autoHighlight.
    /// </summary>
    public void AssignAutoDeployPoint(GameObject rally)
    {
        AutoDeployPoint = rally;

        if (AutoDeployPoint != null)
        {
            //move the highlight over the auto deploy point.
            if (autoHighlight != null)
            {
                autoHighlight.SetActive(true);
                autoHighlight.transform.position = AutoDeployPoint.transform.position;
            }
        }
        else
        {
            if (autoHighlight != null)
            {
                autoHighlight.SetActive(false);
            }
        }
    }
}
