/*
 * Base component for objects that receive touch callbacks and routed network messages; the virtual
 * methods do nothing here, and subclasses override the ones they need.
 */
using UnityEngine;
using System.Collections;

public class Parent : MonoBehaviour 
{
	public string 	information;
	public bool 	isTouchEnabled = false;
	/// <summary>
	/// MessageHandler sets this from the object's array position, and it serves as the sender ID on
	/// outgoing messages and the check on incoming ones.
	/// </summary>
	public int 		messageListnerID;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

	public virtual void iPhoneTouchBegan(ArrayList touches, int fingerCount, int tapCount)
	{
		
	}
	
	public virtual void iPhoneTouchMoved(ArrayList touches, int fingerCount, int tapCount)
	{
	}
	
	public virtual void iPhoneTouchEnded(ArrayList touches, int fingerCount, int tapCount)
	{
	}

	public virtual void ReceivedMessage(ArrayList parameters)
	{
		
	}
}
