/*
 * Base for a MonoBehaviour that keeps one instance of T alive across scene loads. On first use,
 * Instance finds an active T in the scene or creates a new GameObject carrying T. Awake registers
 * the first instance, marks it DontDestroyOnLoad and destroys any later duplicate. Static fields
 * belong to each closed generic type, so every T has its own instance, lock and quit flag. Once
 * OnApplicationQuit has run, Instance returns null instead of creating an object during shutdown.
 */
using UnityEngine;

/// <summary>
/// Generic Singleton that will not be destroyed between scene loads
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class PersistentSingleton<T> : MonoBehaviour where T : MonoBehaviour 
{
    // Check to see if we're about to be destroyed.
    private static bool applicationIsQuitting = false;
    
    private static object _lock = new object();

    #region "Private variables / readonly-s"

    private static T _instance;

    #endregion
   
    #region "Singleton properties"
        public static T Instance 
        {
            get 
            {
                if (applicationIsQuitting) 
                {
                    Debug.LogWarning ("[Singleton] Instance '"+ typeof(T) +
                        "' already destroyed on application quit." +
                        " Won't create again - returning null.");
                        return null;
                }

                lock (_lock)
                {
                    //First time!
                    if (_instance == null)
                    {
                        // FindObjectOfType only finds active objects, so an inactive instance in
                        // the scene is not picked up and a new one may be created.
                        _instance = (T)FindObjectOfType(typeof(T));

                        if (FindObjectsOfType(typeof(T)).Length > 1)
                        {
                            Debug.LogError("[Singleton] Something went really wrong " +
                                " - there should never be more than 1 singleton!" +
                                " Reopening the scene might fix it.");
                            return _instance;
                        }

                        if (_instance == null) 
                        {
                            // AddComponent runs the new component's Awake at once, re-entering the
                            // lock on the same thread while _instance is still null, so Awake
                            // registers it and runs InitializeOnAwake before the assignment here
                            // stores the same object.
                            GameObject singleton = new GameObject();
                            _instance = singleton.AddComponent<T>();
                            singleton.name = typeof(T).ToString();
                            singleton.tag = "PersistentSingleton";
                            DontDestroyOnLoad(singleton);

                            Debug.Log ("[Singleton] An instance of " + typeof(T) +
                                " is needed in the scene, so '" + singleton +
                                "' was created with DontDestroyOnLoad.");
                        } else {
                            Debug.Log ("[Singleton] Using instance already created: " +
                                _instance.gameObject.name);
                        }
                    }
                    
                    return _instance;
                }
            }
        }
    #endregion

    #region "Event functions"
    public void OnApplicationQuit() 
    {
        applicationIsQuitting = true;
    }
    #endregion

    #region "Base class methods"

    private void Awake()
    {
        lock (_lock)
        {
            // _instance == this covers an object that the Instance getter found before its own
            // Awake ran.
            if (_instance == null || _instance == this)
            {
                _instance = this as T;
                _instance.gameObject.name = typeof(T).ToString();
                _instance.gameObject.tag = "PersistentSingleton";
                // Unity keeps only root GameObjects through DontDestroyOnLoad, so a singleton
                // placed under a parent is not carried over.
                DontDestroyOnLoad(_instance.gameObject);
            } else {
                // The duplicate is destroyed without running InitializeOnAwake.
                Destroy(gameObject);
                return;
            }
        }

        InitializeOnAwake();
    }

    /// <summary>
    /// This method is called at the end of the Awake method.
    /// </summary>
    protected virtual void InitializeOnAwake() { }

    #endregion


}
