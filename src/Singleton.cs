using UnityEngine;

/// <summary>
/// Lazy singleton: Instance makes a GameObject named after the class on first use, adds the
/// component and keeps it across scenes.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {

	static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				GameObject obj = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(obj);
				instance = obj.AddComponent<T>();
			}
			return instance;
		}
	}
}
