using System;
using System.Collections.Generic;
using UnityEngine;

// A scene component that registers creation hooks for manager singletons.
public interface IFactoryScript
{
	void Register();
}

// Creates the manager GameObjects of SingletonScript<T> and runs the create methods registered for T on them.
public static class ValtelorManagementFactory
{
	private static Dictionary<Type, List<Action<GameObject>>> createMethods = new Dictionary<Type, List<Action<GameObject>>>();
	private static List<IFactoryScript> registered = new List<IFactoryScript>();

	public static void RegisterCreateMethod<T>(Action<GameObject> modify)
	{
		List<Action<GameObject>> list;
		if (!createMethods.TryGetValue(typeof(T), out list))
		{
			list = new List<Action<GameObject>>();
			createMethods[typeof(T)] = list;
		}
		if (!list.Contains(modify)) list.Add(modify);
	}

	// Calls Register() once on every IFactoryScript in the scene.
	public static void RegisterFactoryScripts()
	{
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
		{
			IFactoryScript f = o as IFactoryScript;
			if (f != null && !registered.Contains(f))
			{
				registered.Add(f);
				f.Register();
			}
		}
	}

	// New persistent GameObject with T added (T's Awake runs), then T's create methods.
	public static T Create<T>() where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		UnityEngine.Object.DontDestroyOnLoad(go);
		T component = go.AddComponent<T>();
		RunCreateMethods(typeof(T), go);
		return component;
	}

	// For SingletonScript<T>: call after the instance is assigned.
	public static void RunCreateMethods(Type type, GameObject go)
	{
		RegisterFactoryScripts();
		List<Action<GameObject>> list;
		if (createMethods.TryGetValue(type, out list))
		{
			foreach (Action<GameObject> modify in list.ToArray()) modify(go);
		}
	}
}
