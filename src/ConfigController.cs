/*
 * Keeps a list of named config assets set in the inspector, and looks one up by name to return its
 * root data cast to the requested type.
 */
using System.Collections.Generic;

using UnityEngine;

using AssetLib.DesignData;

public class ConfigController : MonoBehaviour {
  #region  Inspector Variables

  [System.Serializable]
  protected class ConfigDescriptor {
    public string name;
    public ConfigAsset configAsset;
  }

  [SerializeField] protected List<ConfigDescriptor> configs = null;

  #endregion
  #region Public Methods

  public T GetConfigData<T>(string _configName) where T : DataDefinition {
    ConfigAsset asset = null;

    if(configs != null) {
      foreach (var config in configs) {
        // The first matching entry wins, so later entries with the same name are never returned.
        if(config.name == _configName) {
          asset = config.configAsset;
          break;
         }
      }      
    }
    
    // A name with no match, or a matching entry with no asset, gives null; a root that is not a T
    // throws InvalidCastException.
    return asset != null ? (T)asset.data : null;
  }

  public IEnumerable<ConfigAsset> GetConfigs() {
    if(configs != null) {
      foreach (var config in configs) {
        yield return config.configAsset;
      }      
    }
  }

  public int configCount {
    get { return configs != null ? configs.Count : 0; }
  }

  #endregion
}
