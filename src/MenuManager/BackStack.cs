/*
 * Stack of menu states kept in two parallel lists, one of names and one of BackStackObject copies.
 * add pushes onto both lists and pop removes from both, so their lengths stay equal. Reads return
 * copies, and Count reflects only the state list.
 */
using System.Collections;
using NORDAREN;
using Valtelor.Services.Responses.Common;
using UnityEngine;

public class BackStack
{
	private ArrayList saveStateList;
	private ArrayList menuNameList;//It contains only the name of all the menus which were launched, used for debugging only

	public BackStack()
	{
		saveStateList = new ArrayList ();
		menuNameList = new ArrayList ();
	}

	public void add(string menuName, BackStackObject obj)
	{
		menuNameList.Add(menuName);
		// Stores a copy, so later changes to the caller's object do not alter the saved state.
		saveStateList.Add(new BackStackObject(obj));
	}

	public string getPreviousMenuName()
	{
		// Throws on an empty stack, because index Count - 1 is then -1; callers should check Count
		// first.
		BackStackObject objTemp = new BackStackObject(saveStateList[saveStateList.Count - 1] as BackStackObject);
		return objTemp.MenuName;
	}

	public BackStackObject getLatestBSObject()
	{
		BackStackObject objTemp = new BackStackObject(saveStateList[saveStateList.Count - 1] as BackStackObject);
		return objTemp;
	}

	public BackStackObject pop()
	{
		menuNameList.RemoveAt(menuNameList.Count - 1);

		// The copy is taken before RemoveAt, because the index would be past the end afterwards.
		BackStackObject objTemp = new BackStackObject(saveStateList[saveStateList.Count - 1] as BackStackObject);
		saveStateList.RemoveAt(saveStateList.Count - 1);

		return objTemp;
	}

	public BackStackObject popAll()
	{
		// Keeps only the bottom entry. For example, three entries become one, and the bottom state
		// is returned without being removed.
		if(menuNameList.Count > 1)
		{
			menuNameList.RemoveRange(1, menuNameList.Count - 1);
		}

		// Throws if the stack is empty; with one entry it returns a copy and leaves the stack
		// unchanged.
		BackStackObject objTemp = new BackStackObject(saveStateList[0] as BackStackObject);

		if(saveStateList.Count > 1)
		{
			saveStateList.RemoveRange(1, saveStateList.Count - 1);
		}

		return objTemp;
	}

	public void clearAll()
	{
		menuNameList.Clear();
		saveStateList.Clear();
	}

	public int Count
	{ 
		get
		{
			return saveStateList.Count;
		}
	}
}
