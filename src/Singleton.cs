using UnityEngine;

/// <summary>
///     <para>Inherit from this base class to create a singleton.</para>
///     <para>e.g. public class MyClassName : Singleton<MyClassName> {}</para>
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
    // Check to see if we're about to be destroyed.
    private static bool m_ShuttingDown = false;
    private static object m_Lock = new object();
    private static T m_Instance;

    /// <summary>
    ///     <para>Access singleton instance through this propriety.</para>
    /// </summary>
    public static T Instance {
        get {
            // After quit or destruction, returns null rather than creating a new instance during
            // teardown.
            if (m_ShuttingDown) {
                return null;
            }

            lock (m_Lock) {
                // Unity's null check also treats a destroyed component as null, so a destroyed
                // instance is searched for again.
                if (m_Instance == null) {

                    // Search for existing instance.
                    m_Instance = (T)FindObjectOfType(typeof(T));

                    // Create new instance if one doesn't already exist.
                    if (m_Instance == null) {
                        // Need to create a new GameObject to attach the singleton to.
                        var singletonObject = new GameObject();
                        m_Instance = singletonObject.AddComponent<T>();
                        singletonObject.name = typeof(T).ToString() + "(Singleton)";

                        // Make instance persistent.
                        DontDestroyOnLoad(singletonObject);
                    }
                }

                return m_Instance;
            }
        }
    }


    private void OnApplicationQuit() {
        m_ShuttingDown = true;
    }


    /// <summary>
    /// Destroying any instance, even a duplicate, turns the flag on for every later access of this
    /// type.
    /// </summary>
    private void OnDestroy() {
        m_ShuttingDown = true;
    }
}
