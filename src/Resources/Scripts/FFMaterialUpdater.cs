/*
 * Replaces each configured material with a copy textured from an image fetched through the
 * configuration manager, falling back to a local resource. SyncCoroutine subscribes to the load
 * event, calls Init and waits frame by frame until the event arrives. Sync then requests an image
 * for each key and waits until every key is marked ready before firing the callback. Configs must
 * be added through addMaterialsConfigs before syncing.
 */
using System;
using System.Collections;
using UnityEngine;

using System.Collections.Generic;
using Valtelor;

public class FFMaterialUpdater : MonoBehaviour
{
    private bool configIsLoaded;
    /// <summary>
    /// Readiness flag per material key, rebuilt on each sync; CreateMaterial sets a key to true.
    /// </summary>
    private Dictionary<string, bool> _contentReady;
    public MaterialConfig[] _materials;


    public IEnumerator SyncCoroutine(Action callback)
    {
        configIsLoaded = false;
        // Removing the handler before adding it keeps repeated syncs from attaching it twice.
        SingletonScript<ValtelorConfigurationManager>.Instance.onMasterConfigurationLoaded -= HandleOnMasterConfigurationLoaded;
        SingletonScript<ValtelorConfigurationManager>.Instance.onMasterConfigurationLoaded += HandleOnMasterConfigurationLoaded;

        _contentReady = new Dictionary<string, bool>();
        SingletonScript<ValtelorConfigurationManager>.Instance.Init();

        yield return StartCoroutine(WaitForConfigurationsToBeSet(callback));
    }

    private IEnumerator WaitForConfigurationsToBeSet(Action callback)
    {
        while (!configIsLoaded)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return StartCoroutine(Sync(callback));
    }

    private IEnumerator Sync(Action callback)
    {
        string key = null;
        // With no configs, the dictionary stays empty, allReady stays true and the callback fires
        // after one frame; duplicate keys share one flag.
        foreach (var materialConfig in _materials)
        {
            key = materialConfig.key;
            _contentReady[key] = false;
            SingletonScript<ValtelorConfigurationManager>.Instance.FetchImageForKey(key, FetchCallback);
        }

        bool allReady = false;
        while (!allReady)
        {
            allReady = true;
            foreach (var item in _contentReady)
            {
                allReady &= item.Value;
            }
            // The yield runs even after the last key becomes ready, so the callback fires one
            // frame later at the earliest.
            yield return new WaitForEndOfFrame();
        }

        callback.SafeFire();
    }

    private void FetchCallback(TextureFetchResponse response)
    {
        int index = -1;
        for (int i = 0; i < _materials.Length; i++)
        {
            if (response.Identifier.Equals(_materials[i].key))
            {
                index = i;
                break;
            }
        }

        if (index != -1)
        {
            if (response.ResourceIsValid())
            {
                CreateMaterial(ref _materials[index].material, response.Resource, response.Identifier);
            }
            else
            {
                // On a failed fetch, the local resource is used instead, and the key is still
                // marked ready.
                Debug.LogException(response.Exception);
                CreateMaterial(ref _materials[index].material, _materials[index].localResourceLocation, _materials[index].key);
            }
        }
        else
        {
            Debug.LogError("No material registered with key: " + response.Identifier);
        }
    }

    private void CreateMaterial(ref Material toUpdate, Texture2D texture, string key)
    {
        // Builds a new material from the old shader and stores it through the ref into the array,
        // leaving the original asset untouched; code holding the old reference keeps the old
        // material.
        toUpdate = new Material(toUpdate.shader);
        toUpdate.mainTexture = texture;
        _contentReady[key] = true;
    }

    private void CreateMaterial(ref Material toUpdate, string resourceLocation, string key)
    {
        // A missing or non-texture resource yields null here, so the material gets no texture but
        // the key is still marked ready.
        CreateMaterial(ref toUpdate, Resources.Load(resourceLocation) as Texture2D, key);
    }

    internal void addMaterialsConfigs(MaterialConfig[] materials)
    {
        // A null array counts as empty. New configs are appended after existing ones: 2 existing
        // plus 3 new gives 5, with the new ones at indices 2 to 4.
        if (_materials.IsNull())
        {
            _materials = new MaterialConfig[0];
        }

        int t = _materials.Length;
        int d = materials.Length;

        MaterialConfig[] newarr = new MaterialConfig[t + d];
        System.Array.Copy(_materials, newarr, t);
        System.Array.Copy(materials, 0, newarr, t, d);

        _materials = newarr;
    }

    [System.Serializable]
    public class MaterialConfig
    {
        /// <summary>
        /// Must match the identifier of the fetch response, since FetchCallback finds the config by
        /// this key.
        /// </summary>
        public string key;
        public string localResourceLocation;
        public Material material;
    }

    private void HandleOnMasterConfigurationLoaded(IMasterConfigurationProcessor processor)
    {
        configIsLoaded = true;
    }
}
