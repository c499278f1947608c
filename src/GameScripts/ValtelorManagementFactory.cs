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

	// Calls Register() once on every IFactoryScript in the scene; hooks of factory scripts since destroyed are dropped.
	public static void RegisterFactoryScripts()
	{
		registered.RemoveAll(f => !(f as UnityEngine.Object));
		foreach (List<Action<GameObject>> hooks in createMethods.Values)
			hooks.RemoveAll(m => m.Target is UnityEngine.Object && !(UnityEngine.Object)m.Target);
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

	// Run by SingletonScript<T> when its instance is assigned, before Init.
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
