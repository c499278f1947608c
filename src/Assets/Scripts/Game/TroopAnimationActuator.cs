/*
 * Plays a troop's idle, attack, walk and death clips on a legacy Animation. On death, it freezes
 * the clip and then removes the unit.
 */
using UnityEngine;

public class TroopAnimationActuator : AnimationActuatorScript {
    private UnitInfo myUnitInfo;
    public Animation animator;
    public string idleAnimationName = "idle";
    public string attackAnimationName = "victory pose";
    public string movementAnimationName = "walk";
    public string deathAnimationName = "interact 1";
    public float stopDeathAnimDelay = 0.4f;
    public float deathDelay = 1f;

    protected string currentAnimationName;

    void Start() {
        myUnitInfo = GetComponentInParent<UnitInfo>();
    }

    protected bool IsPlayingAnimation(string animName) {
        // A clip that is already playing is not restarted, so calling an Animate method every tick
        // keeps it running rather than starting it over.
        return animator.isPlaying && currentAnimationName == animName;
    }

    protected void PlayAnimation(string animName) {
        if (!IsPlayingAnimation(animName)) {
            animator.Play(animName, PlayMode.StopAll);
            currentAnimationName = animName;
        }
    }

    public override void AnimateAttack() {
        PlayAnimation(attackAnimationName);
    }

    public override void AnimateIdle() {
        PlayAnimation(idleAnimationName);
    }

    public override void AnimateMovement() {
        PlayAnimation(movementAnimationName);
    }

    public override void AnimateDeath() {
        // The Dying flag makes death run only once. With the defaults, the clip stops after 0.4
        // seconds, holding its pose, and Die is called after 1 second.
        if (!Dying) {
            PlayAnimation(deathAnimationName);
            Invoke("StopAnimation", stopDeathAnimDelay);
            Invoke("KillTroop", deathDelay);
            Dying = true;
        }
    }

    private void StopAnimation() {
        animator.Stop();
    }

    private void KillTroop() {
        myUnitInfo.Die();
    }
}
