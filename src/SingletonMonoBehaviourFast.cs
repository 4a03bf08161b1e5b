using UnityEngine;

/// <summary>
/// One live instance of T, found in the scene when nothing has set it or the old one is destroyed.
/// </summary>
public class SingletonMonoBehaviourFast<T> : MonoBehaviour where T : SingletonMonoBehaviourFast<T>
{
	protected static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<T> ();
			}
			return instance;
		}
	}

	protected virtual void Awake ()
	{
		if (instance == null) {
			instance = (T)this;
		}
	}
}
