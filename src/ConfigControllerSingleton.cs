using System;
using UnityEngine;

public sealed class ConfigControllerSingleton : ConfigController {
  /// <summary>
  /// Only one instance is kept; the getter throws until Awake has run, so callers that may run
  /// earlier should check HasInstance first.
  /// </summary>
  static ConfigControllerSingleton instance_;
  public static ConfigControllerSingleton instance {
    get {
      if(instance_ == null){
        throw new Exception("ConfigControllerSingleton has no instance yet!");
      }
      return instance_;
    }
    private set{
      if(instance_ != null){
        throw new Exception("ConfigControllerSingleton already has an instance!");
      }
      instance_ = value;
    }
  }

	public static bool HasInstance() {
		return instance_ != null;
	}

  void Awake(){
    try {
      instance = this;
    }
    catch(Exception){ //< catch exception instead of testing to avoid false positives during editor stop
      Debug.LogError("Attempted to create another instance of '" + typeof(ConfigControllerSingleton).FullName + "'!");
      GameObject.Destroy(this);
    }
  }

  /// <summary>
  /// Clears the slot only when the kept instance is destroyed; a rejected duplicate leaves it.
  /// </summary>
  void OnDestroy() {
    if(instance_ == this){
      instance_ = null;
    }
  }
}
