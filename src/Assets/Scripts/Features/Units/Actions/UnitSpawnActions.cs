/*
 * Button handlers that spawn units at the active team's base. Each handler spawns only in single
 * player, or in multiplayer once UnitButtonActionScript reports that its delay has lapsed, and it
 * records the press before spawning. Tanks and helicopters spawn as one unit. Brutes, saboteurs,
 * scouts and techs spawn as an M and F pair at the same base position, with the M passed true and
 * the F passed false for the last argument.
 */
using UnityEngine;

public class UnitSpawnActions : MonoBehaviour
{
    public void SpawnHelicopter() 
    {
        // The base is read before the spawn check, so a missing active team or base throws even
        // when the spawn would be refused.
        GameObject baseGameObject = GameController.Instance.activeTeam.teamBase;

        // Single player skips the delay check entirely, so presses there are never throttled.
        bool shouldSpawn = SceneLoader.IsGamePlaySinglePlayer() || UnitButtonActionScript.HasMultiplayerDelayLapsed();
        if (shouldSpawn) {
            // The press is recorded only when the spawn goes ahead, so refused presses do not
            // touch the stored press.
            UnitButtonActionScript.SetLastButtonPressed();
            // The base object and its current position are both passed, so the unit appears at the
            // base's centre.
            CommandSingleton.Instance.SpawnUnit(baseGameObject, baseGameObject.transform.position, UnitTypesEnum.Heli, false);
        }
    }
  
    public void SpawnTank() 
    {
        GameObject baseGameObject = GameController.Instance.activeTeam.teamBase;

        bool shouldSpawn = SceneLoader.IsGamePlaySinglePlayer() || UnitButtonActionScript.HasMultiplayerDelayLapsed();
        if (shouldSpawn) {
            UnitButtonActionScript.SetLastButtonPressed();
            CommandSingleton.Instance.SpawnUnit(baseGameObject, baseGameObject.transform.position, UnitTypesEnum.Tank, false);
        }
    }

    public void SpawnBrute()
    {
        GameObject baseGameObject = GameController.Instance.activeTeam.teamBase;

        bool shouldSpawn = SceneLoader.IsGamePlaySinglePlayer() || UnitButtonActionScript.HasMultiplayerDelayLapsed();
        if (shouldSpawn) {
            // Both units of the pair share one check and one recorded press, so the pair counts as
            // a single button press.
            UnitButtonActionScript.SetLastButtonPressed();
            //Spawn M for lead and F for follower
            CommandSingleton.Instance.SpawnUnit(baseGameObject, baseGameObject.transform.position, UnitTypesEnum.BruteM, true);
            // The follower is requested after the lead in the same call, and at the same position.
            CommandSingleton.Instance.SpawnUnit(baseGameObject, baseGameObject.transform.position, UnitTypesEnum.BruteF, false);
        }
    }

    public void SpawnSabo() 
    {
        GameObject baseGameObject = GameController.Instance.activeTeam.teamBase;

        bool shouldSpawn = SceneLoader.IsGamePlaySinglePlayer() || UnitButtonActionScript.HasMultiplayerDelayLapsed();
        if (shouldSpawn) {
            UnitButtonActionScript.SetLastButtonPressed();
            //Spawn M for lead and F for follower
            CommandSingleton.Instance.SpawnUnit(baseGameObject, baseGameObject.transform.position, UnitTypesEnum.SaboM, true);
            CommandSingleton.Instance.SpawnUnit(baseGameObject, baseGameObject.transform.position, UnitTypesEnum.SaboF, false);
        }
    }

    public void SpawnScout() 
    {
        GameObject baseGameObject = GameController.Instance.activeTeam.teamBase;

        bool shouldSpawn = SceneLoader.IsGamePlaySinglePlayer() || UnitButtonActionScript.HasMultiplayerDelayLapsed();
        if (shouldSpawn) {
            UnitButtonActionScript.SetLastButtonPressed();
            //m for lead and f for follower
            CommandSingleton.Instance.SpawnUnit(baseGameObject, baseGameObject.transform.position, UnitTypesEnum.ScoutM, true);
            CommandSingleton.Instance.SpawnUnit(baseGameObject, baseGameObject.transform.position, UnitTypesEnum.ScoutF, false);
        }
    }

    public void SpawnTech() {
        GameObject baseGameObject = GameController.Instance.activeTeam.teamBase;

        bool shouldSpawn = SceneLoader.IsGamePlaySinglePlayer() || UnitButtonActionScript.HasMultiplayerDelayLapsed();
        if (shouldSpawn) {
            UnitButtonActionScript.SetLastButtonPressed();
            //m for lead and f for follower
            CommandSingleton.Instance.SpawnUnit(baseGameObject, baseGameObject.transform.position, UnitTypesEnum.TechM, true);
            CommandSingleton.Instance.SpawnUnit(baseGameObject, baseGameObject.transform.position, UnitTypesEnum.TechF, false);
        }
    }
}
