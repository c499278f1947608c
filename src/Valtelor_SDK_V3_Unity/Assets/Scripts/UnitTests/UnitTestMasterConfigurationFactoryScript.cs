/*
 * A factory script that hands ModifyCreation to ValtelorManagementFactory for
 * ValtelorConfigurationManager. ModifyCreation attaches a TestDefaultConfigurationProcessor with
 * the configured Resources path, but it does not start loading at startup.
 */
using UnityEngine;

public class UnitTestMasterConfigurationFactoryScript : MonoBehaviour, IFactoryScript
{
  public string defaultsFileResourcesLocation;

  public void Register()
  {
    ValtelorManagementFactory.RegisterCreateMethod<ValtelorConfigurationManager>(ModifyCreation);
  }

  public void ModifyCreation(GameObject go)
  {
    var x = go.AddComponent<TestDefaultConfigurationProcessor>();
    // False means Start does nothing, so loading begins only when one of the processor's public
    // load methods is called.
    x.loadResourcesDefaultsAtStartup = false;
    x.defaultsFileResourcesLocation = defaultsFileResourcesLocation;
  }


  // Use this for initialization
	void Start ()
  {
	}
	
	// Update is called once per frame
	void Update ()
  {
	}
}
