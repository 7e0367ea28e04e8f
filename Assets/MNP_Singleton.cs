using UnityEngine;

/// <summary>
/// Be aware this will not prevent a non singleton constructor
///   such as `T myT = new T();`
/// To prevent that, add `protected T () {}` to your singleton class.
/// </summary>
public abstract class MNP_Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	private static T _instance;

	#region Properties
    private static bool applicationIsQuitting = false;
    public static T Instance
    {
        get
        {
            // Once the application quits, or once any instance is destroyed, this returns null for
            // the rest of the session instead of recreating the instance, so callers must check
            // for null.
            if (applicationIsQuitting)
            {
                return null;
            }
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;
                	
                if ( _instance == null) {
                    // If no instance exists in the scene, a new GameObject named after the type's
                    // full name is created to hold one.
                    _instance = (new GameObject()).AddComponent<T>();
                    _instance.gameObject.name = _instance.GetType().FullName;
                }
            }

            return _instance;
        }
    }
    public static bool HasInstance{
        get{
            return !IsDestroyed;
        }
    }
    public static bool IsDestroyed
    {
        get
        {
            return _instance == null;
        }
    }

	#endregion

	#region Other

    /// <summary>
    /// This also sets applicationIsQuitting, so destroying the singleton in the middle of a session
    /// disables Instance from then on.
    /// </summary>
    protected virtual void OnDestroy()
    {
        _instance = null;
        applicationIsQuitting = true;
    }
    protected virtual void OnApplicationQuit()
    {
        _instance = null;
        applicationIsQuitting = true;
    }
	#endregion

}
