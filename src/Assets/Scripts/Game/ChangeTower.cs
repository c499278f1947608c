/*
 * Swaps a unit's tower model at runtime by type. The first Awake builds a static type-to-prefab
 * table from its serialized list. ChangeTowerTo then destroys the current child model and
 * instantiates the chosen prefab at this object's origin. It points the agent at the new turret,
 * sets the agent idle, and copies the new type and the model's tag onto the unit.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UnitInfo))]
public class ChangeTower : MonoBehaviour {
    [System.Serializable]
    public struct TypePrefab {
        public UnitTypesEnum type;
        public GameObject prefab;
    }

    public TypePrefab[] typesOfTowers;
    GameObject child;
    /// <summary>
    /// Shared by all instances, and filled only once. Later instances' lists are ignored.
    /// </summary>
    public static Dictionary<UnitTypesEnum, GameObject> towerTypes = null;
 
	// Use this for initialization
	void Awake () {
        if (towerTypes == null) {

            InitTowerTypes();
        }
	}

    private void InitTowerTypes() {
        if (null != typesOfTowers) {
            towerTypes = new Dictionary<UnitTypesEnum, GameObject>();
            foreach (var pair in typesOfTowers) {
                towerTypes[pair.type] = pair.prefab;
            }
        }
    }

    public void ChangeTowerTo(UnitTypesEnum type) {
        // Uses the indexer, so a type without an entry, or a table never built, throws here.
        GameObject prefab = towerTypes[type];
        if (prefab != null) {
            UnitInfo unit = GetComponent<UnitInfo>();

            if (null != child) {
                Destroy(child);
            }
            // The new model becomes this object's child. It is stored so the next change can
            // destroy it.
            GameObject go = (GameObject)Instantiate(prefab);
            go.SetActive(true);
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.parent.GetComponent<UnitAgentScript>().turret = go.GetComponentInChildren<Tasharen.Turret>();
            go.transform.parent.GetComponent<UnitAgentScript>().SwitchToIdle();
            child = go;
            tag = go.tag;
            unit.unitTypeEnum = type;
            unit.AssignOwnership(unit.MyTeam);
        }
    }
}
