/*
 * Generic base giving a MonoBehaviour type T a single scene instance through Instance, found or
 * created lazily. The getter adopts one existing T and renames its GameObject after the type. When
 * several exist, it logs an error, destroys them all and creates a fresh one, as it also does when
 * none exist.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				T[] array = Object.FindObjectsOfType(typeof(T)) as T[];
				if (array.Length != 0)
				{
					if (array.Length == 1)
					{
						instance = array[0];
						instance.gameObject.name = typeof(T).Name;
						return instance;
					}
					Debug.LogError("Class " + typeof(T).Name + " exists multiple times in violation of singleton pattern. Destroying all copies");
					T[] array2 = array;
					foreach (T obj in array2)
					{
						Object.Destroy(obj.gameObject);
					}
				}
				instance = new GameObject(typeof(T).Name, typeof(T)).GetComponent<T>();
			}
			return instance;
		}
		set
		{
			instance = value;
		}
	}
}
