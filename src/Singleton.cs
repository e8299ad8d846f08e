using UnityEngine;

/// <summary>
/// Base of every manager and view. Instance finds the scene's T, or makes a GameObject named after
/// T with a T on it, and keeps it, so a view that has hidden itself is still found.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance {
		get {
			if (_instance == null) {
				_instance = (T) FindObjectOfType (typeof(T));
				if (_instance == null) {
					_instance = new GameObject (typeof(T).Name).AddComponent<T> ();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Called by a view before it deactivates itself, so that it is kept while it cannot be found.
	/// </summary>
	public void Init () {
		_instance = this as T;
	}
}
