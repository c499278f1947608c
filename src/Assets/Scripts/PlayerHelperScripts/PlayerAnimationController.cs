/*
 * Chooses the idle, walk or run clip from a speed value. It also flips the current clip's playback
 * speed so the animation direction follows the speed's sign.
 */
using UnityEngine;

public class PlayerAnimationController: AnimationController 
{
	public string currentAnimationName;

	public float walkingLimit;
	public float runningLimit;

	public Vector3 initialPosition;

	public Rigidbody unitRigidBody;

	// Use this for initialization
	void Start () 
	{
		currentAnimationName = "idle";
		animation.Play(currentAnimationName);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Zero gives idle, |speed| below walkingLimit gives walk, and below runningLimit gives run; at
	/// or above runningLimit the current clip is kept. A clip is restarted only when it changes, so
	/// with walkingLimit 3, a speed of -2 plays walk in reverse.
	/// </summary>
	public void UpdateSpeed(float currentSpeed)
	{
		if(currentSpeed == 0)
		{
			if (currentAnimationName != "idle")
			{
				animation.Play("idle");
			}
			currentAnimationName = "idle";
		}
		else if(Mathf.Abs (currentSpeed) < walkingLimit)
		{
			if (currentAnimationName != "walk")
			{
				animation.Play("walk");
			}
			currentAnimationName = "walk";
		}
		else if(Mathf.Abs(currentSpeed) < runningLimit)
		{
			if (currentAnimationName != "run")
			{
				animation.Play("run");
			}
			currentAnimationName = "run";
		}
		
		if ((currentSpeed<0 && animation[currentAnimationName].speed>0)||
			(currentSpeed>0 && animation[currentAnimationName].speed<0))
		{
			ReverseSpeed(currentAnimationName);
		}
	}

	void ReverseSpeed(string name)
	{
		animation[name].speed = -(animation[name].speed);
	}
}
