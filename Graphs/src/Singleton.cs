/// <summary>
/// A Singleton lazily creates a single instance of T
/// using its parameterless constructor on first access.
/// </summary>
public class Singleton<T> where T : new () 
{
    static T _instance;

    /// <summary>
    /// One instance per type T, created with new T() on first access.
    /// </summary>
    public static T Instance {
        get {
            if (_instance == null) {
                _instance = new T();
            }

            return _instance;
        }
    }
}
