/*
 * Scene-scoped singleton base. Instance lazily finds or creates the one T object, Awake registers
 * the first instance and destroys duplicates, and Start forwards to InitializeOnStart. No
 * DontDestroyOnLoad is applied, so the instance is unloaded with its scene. Unity's overloaded
 * null comparison then reports the cached reference as null, and the next Instance call searches
 * or creates again. After OnApplicationQuit, Instance returns null.
 */
using System;
using UnityEngine;

/// <summary>
/// Generic Singleton, recommended for Controllers and Managers
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    // Check to see if we're about to be destroyed.
    private static bool applicationIsQuitting = false;
    
    /// <summary>
    /// Static per closed generic type, so each T has its own lock, instance and quit flag.
    /// </summary>
    private static object _lock = new object();

    #region "Private variables / readonly-s"

    private static T _instance;
    #endregion
   
    #region "Singleton properties"
        public static T Instance 
        {
            get 
            {
                if (applicationIsQuitting) {
                    Debug.LogWarning ("[Singleton] Instance '" + typeof(T) +
                        "' already destroyed on application quit." +
                        " Won't create again - returning null.");
                    return null;
                }

                lock (_lock)
                {
                    //First time!
                    if (_instance == null)
                    {
                        // Only active objects are found; if the only T in the scene is inactive, a
                        // new one is created below.
                        _instance = (T)FindObjectOfType(typeof(T));

                        if (FindObjectsOfType(typeof(T)).Length > 1)
                        {
                            Debug.LogError("[Singleton] Something went really wrong " +
                                " - there should never be more than 1 singleton!" +
                                " Reopening the scene might fix it.");
                            // With more than one T in the scene, whichever object FindObjectOfType
                            // returned stays cached and is used.
                            return _instance;
                        }

                        if (_instance == null) 
                        {
                            // AddComponent runs Awake immediately, which registers the new
                            // component and calls InitializeOnAwake before this assignment repeats
                            // it; InitializeOnStart follows later in the object's Start.
                            GameObject singleton = new GameObject();
                            _instance = singleton.AddComponent<T>();
                            singleton.name = GetTypeName(typeof (T));
                            singleton.tag = "Singleton";

                            Debug.Log ("[Singleton] An instance of " + typeof(T) +
                                " is needed in the scene, so '" + singleton +
                                "' was created.");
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
            if (_instance == null || _instance == this)
            {
                _instance = this as T;
                // Type.Name gives the short name without namespace, e.g. "BattleMenu".
                _instance.gameObject.name = GetTypeName(typeof(T));
                _instance.gameObject.tag = "Singleton";
            } else {
                // The duplicate is destroyed without running InitializeOnAwake.
                Destroy(gameObject);
                return;
            }
        }

        InitializeOnAwake();
    }

    private void Start()
    {
        // Start comes after Awake, so InitializeOnStart can rely on what InitializeOnAwake set up
        // on this object.
        InitializeOnStart();
    }

    private static string GetTypeName(Type obj_type)
    {
        return obj_type.Name;
    }
    
    /// <summary>
    /// This method is called at the end of the Awake method.
    /// </summary>
    protected virtual void InitializeOnAwake() { }

    /// <summary>
    /// This method is called at the end of the Start method.
    /// </summary>
    protected virtual void InitializeOnStart() { }
    #endregion
}
