using UnityEngine;

/// <summary>
/// Lazy access to the one component of type T: the one in the scene, or a new one on its own object.
/// Usage: public static Singleton&lt;X&gt; Instance = new Singleton&lt;X&gt;(); … X.Instance.Get
/// </summary>
public class Singleton<T> where T : Component
{
    private T instance;

    public T Get
    {
        get
        {
            // Unity's null check is also true for a destroyed component, so a lost instance is
            // found or created again.
            if (instance == null)
            {
                instance = Object.FindObjectOfType<T>();
                if (instance == null)
                {
                    // When the scene has no T, a new object named after the type is created to
                    // hold it.
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return instance;
        }
    }
}
