/*
 * Gives each subclass T one static instance, registered in Awake and cleared in OnDestroy only by
 * that same object.
 */
using UnityEngine;
using DG.Tweening;


public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	public static T Instance
	{
		get
		{
			return instance;
		}
	}

	public static bool IsInitialized
	{
		get
		{
			return instance != null;
		}
	}

	protected virtual void Awake()
	{
		if (instance != null)
		{
			// A second object only logs; it keeps running but Instance still points to the first.
			Debug.LogErrorFormat("Trying to instantiate a second instance of singleton class {0}", GetType().Name);
		}
		else
		{
			instance = (T)this;
		}
	}

	protected virtual void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	private static T instance;
}
