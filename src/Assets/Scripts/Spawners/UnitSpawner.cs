/*
 * Base for spawners that instantiate units at a location chosen by the subclass. SpawnUnit places
 * the instance, copies this spawner's owner into it, and lets ApplyAdditionalInfo tag it, by
 * default with this spawner. It then sets the instance active or inactive, lets the subclass
 * assign layers, and names it from the team side, the prefab name and the team's spawn count.
 */
using UnityEngine;


[RequireComponent(typeof(UnitInfo))]
public abstract class UnitSpawner : MonoBehaviour
{
    protected UnitInfo myUnitInfo;
    protected Transform myTransform;

    public Team MyTeam
    {
        get
        {
            return myUnitInfo.MyTeam;
        }
    }

    private void Awake()
    {
        myTransform = transform;
        myUnitInfo = GetComponent<UnitInfo>();
    }

    protected abstract Vector3 GenerateSpawnLocation(Vector3 position);

    public GameObject SpawnUnit(GameObject prefab, Vector3 position, bool active)
    {
        Vector3 spawnPosition = GenerateSpawnLocation(position);
        Quaternion spawnRotation = GenerateSpawnRotation();
        GameObject instance = (GameObject)Instantiate(prefab, spawnPosition, spawnRotation);
        // Each unit gets its own UnitOwner clone, though the clone still refers to the same Team.
        AssignOwner(instance);
        ApplyAdditionalInfo(instance);
        instance.SetActive(active);
        AssignLayers(instance);

        int spawnCount = MyTeam.GetSpawnCount(prefab.GetComponent<UnitInfo>().unitTypeEnum);
        // ToString("00") pads to at least two digits, so a side printing as Red, prefab Tank and
        // count 7 give RedTank07.
        instance.name = MyTeam.teamSide.ToString() + prefab.name + spawnCount.ToString("00");
        return instance;
    }

    protected virtual Quaternion GenerateSpawnRotation()
    {
        return Quaternion.identity;
    }

    protected void AssignOwner(GameObject instance)
    {
        UnitInfo unitInfo = instance.GetComponent<UnitInfo>();
        if (unitInfo != null)
        {
            unitInfo.unitOwner = myUnitInfo.unitOwner.Clone();
        }
    }

    protected virtual void ApplyAdditionalInfo(GameObject instance)
    {
        AssignSpawner(instance);
    }

    protected void AssignSpawner(GameObject instance)
    {
        UnitInfo unitInfo = instance.GetComponent<UnitInfo>();
        if (unitInfo != null)
        {
            unitInfo.spawner = myTransform;
        }
    }

    public virtual void AssignLayers(GameObject instance)
    {
    }

    protected void SetLayer(GameObject go, int layer)
    {
        // DontRequireReceiver keeps children without a SetMyLayer method from raising errors.
        go.BroadcastMessage("SetMyLayer", layer, SendMessageOptions.DontRequireReceiver);
    }
}
