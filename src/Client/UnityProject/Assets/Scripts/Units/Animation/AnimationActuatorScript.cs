/*
 * Base for unit animation drivers; each Animate method is an empty virtual that subclasses
 * override when needed.
 */
using UnityEngine;

public abstract class AnimationActuatorScript : MonoBehaviour {
	protected bool Dying { get; set; }

	public virtual void AnimateMovement()	{}
	public virtual void AnimateIdle()	{}
	public virtual void AnimateAttack() 	{ }
	public virtual void AnimateEvasion()	{ }
	public virtual void AnimateDeath()		{ }
}
