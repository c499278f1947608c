/*
 * Unity component holding production and test level id lists; on Start it passes the list for the
 * current host mode to BGUtilities. Editor context-menu commands fill either list from csvFile by
 * reading the first comma-separated column of each line, then clear csvFile.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Battle.NetCore;

public class PregeneratedLevelIds : MonoBehaviour
{
  public List<int> prodIds;
  public List<int> testIds;
  public TextAsset csvFile;

  private List<int> LevelIDs
  {
    get
    {
      switch (APIHandler.Instance.AppSettings.HostMode)
      {
        case ApplicationSettings.HOST_MODE.PRODUCTION:
          return prodIds;
        case ApplicationSettings.HOST_MODE.TEST:
          return testIds;
      }

      // Host modes other than production and test yield null.
      return null;
    }
  }

  void Start()
  {
    BGUtilities.SetLevelIds(LevelIDs);
  }

  protected void SetLevelIds(List<int> ids, ref List<int> storage)
  {
    storage = new List<int>(ids);
  }

  private void GenerateIDsFromCSV(TextAsset csv, ref List<int> storage)
  {
    if (csv == null)
    {
      Debug.LogError("Please be sure to set the 'csvFile' variable in the inspector before running this method.");
      return;
    }

    var ids = new List<int>();
    var text = csv.text;
    try
    {
      string[] results = text.Split('\n');

      foreach (string r in results)
      {
        string[] rows = r.Split(',');

        try
        {
          int id = 0;
          // Lines whose first column isn't an integer, such as a header or a blank line, are
          // skipped: "id,name\n101,a\n102,b" gives {101, 102}.
          if (int.TryParse(rows[0], out id))
          {
            ids.Add(id);
          }
        }
        catch (Exception)
        {
        }
      }

      SetLevelIds(ids, ref storage);
    }
    catch (Exception e)
    {
      Debug.LogError("Level ids could not be split");
      Debug.LogException(e);
    }
  }

  [ContextMenu("Generate Prod IDs")]
  public void GenerateProdIds()
  {
    GenerateIDsFromCSV(csvFile, ref prodIds);
    // Because the asset is cleared here, running the command again logs the missing-file error
    // until a CSV is assigned again.
    csvFile = null;
  }

  [ContextMenu("Generate Test IDs")]
  public void GenerateTestIds()
  {
    GenerateIDsFromCSV(csvFile, ref testIds);
    csvFile = null;
  }
}
