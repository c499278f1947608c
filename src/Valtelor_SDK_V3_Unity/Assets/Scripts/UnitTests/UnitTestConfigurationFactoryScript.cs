/*
 * Holds an empty TestSingletonFactory component and a factory script. In Register, the factory
 * script hands ModifyCreation to ValtelorManagementFactory for ValtelorConfigurationManager.
 * ModifyCreation adds a TestDefaultConfigurationProcessor set to load every source at startup from
 * the configured Resources path.
 */
using UnityEngine;

public class TestSingletonFactory : MonoBehaviour
{
  // Use this for initialization
  void Start ()
  {
	}
	
	// Update is called once per frame
	void Update ()
  {
	}
}

public class UnitTestConfigurationFactoryScript : MonoBehaviour, IFactoryScript
{
  public string defaultsFileResourcesLocation;

  public void Register()
  {
    // ModifyCreation is passed as the creation method for ValtelorConfigurationManager.
    ValtelorManagementFactory.RegisterCreateMethod<ValtelorConfigurationManager>(ModifyCreation);
  }

  public void ModifyCreation(GameObject go)
  {
    var x = go.AddComponent<TestDefaultConfigurationProcessor>();
    // True makes the added processor's Start run LoadAllDefaults on its own.
    x.loadResourcesDefaultsAtStartup = true;
    x.defaultsFileResourcesLocation = defaultsFileResourcesLocation;
  }
}
