using System.Linq;
using UnityEngine;


/// <summary>
/// Creates a Singleton from a component.
/// This class must be attached to a game object as it is a Component.
/// This is useful if you want your Singleton to have variables that can
/// be setup using the editor.
/// If no instance exists in the scene, a new game object holding only
/// the (type) component is created and used as the instance.
/// Further instances destroy their game object on Awake.
/// </summary>
/// <typeparam name="T"></typeparam>
public class SingletonComponent<T> : MonoBehaviour where T : MonoBehaviour 
{
    protected static T _instance;

    /// <summary>
    /// Finds an existing T in the scene or creates one. Unity's null check also treats a destroyed
    /// instance as null, so it gets replaced.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (T)FindObjectOfType(typeof(T));
            
                if (_instance == null)
                {
                    // AddComponent runs Awake at once while _instance is still null, so the new
                    // component claims itself there.
                    GameObject singleton = new GameObject();
                    _instance = singleton.AddComponent<T>();
                    singleton.name = "(singleton)" + typeof(T).ToString();

                    Debug.Log("[Singleton] Created " + singleton);
                }
            }
            return _instance;
        }
    }
    
    public void Awake() 
    {
        if (_instance == null) 
        {
            _instance = gameObject.GetComponent<T>();
        }
        else if (_instance != gameObject.GetComponent<T>())
        {
            // Destroys the whole duplicate game object, including any other components on it.
            // An instance that the getter already stored is kept.
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        // Only the current instance clears the field, so destroying a duplicate leaves it intact.
        if (_instance == gameObject.GetComponent<T>())
        {
            _instance = null;
        }
     }
}
