/*
 * Defines an abstract base for design data assets, and an asset that holds one root of that data
 * plus an error flag.
 */
using UnityEngine;

namespace AssetLib.DesignData {
  [System.Serializable]
  public abstract class DataDefinition : ScriptableObject {}

  public sealed class ConfigAsset : ScriptableObject {
    [SerializeField] private DataDefinition dataRoot_;
    
    public DataDefinition data {get{ return dataRoot_; }}

    [SerializeField] private bool errorFlag = false;

    public bool error {
      get { return errorFlag; }
      set { errorFlag = value; }
    }
  }
}
