/*
 * Drives one unit through a per-frame perceive, decide and act loop built on the ActionState state
 * machine. The owning peer runs perceptrons into a shared PerceptionState, and Decide picks the
 * next mode from it. Each mode change is sent as RFC 101 so other peers' copies follow. Copies
 * that are not owned only read death, offset and killer data from UnitInfo, and they apply modes
 * received through netSwitchMode. Every copy then runs RunActuators, which turns the current mode
 * into movement, facing, attacks, animation and turret aim. Outside code steers the unit through
 * SetRallyPoint, SetTarget, ReleaseTarget and ReachedRallyPoint.
 */
using PFTNet;
using System;
using UnityEngine;

using TNet;

[RequireComponent(typeof(UnitInfo))]
public class UnitAgentScript : MonoBehaviour
{

    /// <summary>
    /// Modes of the state machine; Perceive, Decide and RunActuators each switch on this value, and
    /// NONE falls to their default branches: unit and avoidance perceptrons, no transition, and the
    /// idle animation.
    /// </summary>
    public enum ActionState
    {
        NONE,
        MOVE_TO_TARGET,
        ATTACK_TARGET_MELEE,
        ATTACK_TARGET_RANGED,
        MOVE_TO_RALLY,
        DEATH,
        MOVE_TO_AVOID,
        DISPERSE
    }

	private UnitInfo myUnitInfo;
	/// <summary>
	/// Every entry is bound to this agent in Start; Perceive itself runs the separately assigned
	/// detection fields further down.
	/// </summary>
	public PerceptronScript[] perceptrons;

    #region Properties
    /// <summary>
    /// Per-unit rally point, kept inside the perception state so perceptrons and actuators read the
    /// same object; SetRallyPoint writes through this property.
    /// </summary>
    public GameObject rallyPoint {
        get
        {
            return info.rallyPoint;
        }

        set
        {
            info.rallyPoint = value;
        }
    }

    /// <summary>
    /// Forwards to the perception flag that ReachedRallyPoint clears on arrival.
    /// </summary>
    public bool PerformSpecialActionOnDeployment
    {
        get
        {
            return info.specialActionOnDeploy;
        }

        set
        {
            info.specialActionOnDeploy = value;
        }
    }

    /// <summary>
    /// The team-wide rally point from UnitInfo's team, which is separate from this unit's own
    /// rallyPoint.
    /// </summary>
    public GameObject MyCurrentRallyPoint
    {
        get
        {
            return myUnitInfo.MyTeam.CurrentRallyPoint;
        }
    }
    #endregion

    /// <summary>
    /// Blackboard shared by UnitInfo, the perceptrons and this agent: Perceive fills it, Decide
    /// reads its predicates to choose a mode, and RunActuators reads the target and rally point to
    /// act.
    /// </summary>
    [System.Serializable]
    public class PerceptionState
    {
        public UnitAgentScript agent
        {
            get;
            set;
        }

        public UnitAudioScript audio
        {
            get;
            set;
        }

        public GameObject rallyPoint;

        public bool hasReachedRallyPoint
        {
            get;
            set;
        }

        public GameObject targetUnit;

        public bool hasReachedTargetUnit
        {
            get;
            set;
        }

        public bool hasReachedDispersePoint
        {
            get;
            set;
        }

        public bool isDead
        {
            get;
            set;
        }

        public bool avoidTarget
        {
            get;
            set;
        }

        public Vector3 disperseOffset
        {
            get;
            set;
        }

        /// <summary>
        /// Needs rallyPoint to be set, and RunActuators reads it only after HasDeploymentOrders;
        /// for example, a rally point at (10,0,0) with an offset of (2,0,-1) gives (12,0,-1).
        /// </summary>
        public Vector3 MyDisperseTarget
        {
            get
            {
                return rallyPoint.transform.position + disperseOffset;
            }
        }

        public bool specialActionOnDeploy
        {
            get;
            set;
        }

        public float lastDetectionEvent
        {
            get;
            set;
        }

        public Team killedBy
        {
            get;
            set;
        }

        public Vector3 avoidDirection
        {
            get;
            set;
        }

        public bool HasTarget()
        {
            return targetUnit != null;
        }

        public bool HasDeploymentOrders()
        {
            return rallyPoint != null;
        }

        public bool ShouldAvoidTarget()
        {
            return avoidTarget;
        }

        public bool HasReachedMeleeRange()
        {
            return hasReachedTargetUnit;
        }

        public bool HasArrivedAtDeployment()
        {
            return hasReachedRallyPoint;
        }

        public bool HasReachedDispersePoint()
        {
            return hasReachedDispersePoint;
        }

    }
    /// <summary>
    /// Named perceptrons run by Perceive according to the mode; any left null is skipped by
    /// SafePerceive.
    /// </summary>
    public DetectUnitPerceptron unitDetection;
	public RallyPointPerceptron rallypointDetection;
	public TargetPerceptron targetDetection;
    public DispersePerceptron disperseDetection;
    public AvoidancePerceptron avoidDetection;
	private Transform rootTransform;

	public ActionState state;

    #region Actuators
    public MoveToRallyPoint movement;
    public LookAtObjectScript look;
    public AttackActuatorScript attack;
    public AnimationActuatorScript animationScript;
    public Tasharen.Turret turret;
    public DeathActuator death;
    public UnitAudioScript audioScript;

    // these shouldn't be proper components... we just want to move them based on our facing direction
    // we don't use a Vector3.forward for this because it is interpreted with respect to the global
    // coordinates of the scene but our agent might not actually be facing "forward"
    private static Vector3 left = Vector3.left;
    private static Vector3 right = Vector3.right;
    /// <summary>
    /// A point 100 units ahead in local space; RunActuators rotates it by the root's rotation to
    /// get the turret's default aim.
    /// </summary>
    private Vector3 turretForward = Vector3.forward * 100;
    #endregion

    protected PerceptionState info = new PerceptionState();

    #region tnet
    private TNObject tno;
    #endregion
    
    #region photon
    private PFTNObject pftno;
    #endregion

    /// <summary>
    /// Caches components, then, on copies this peer does not own, disables movement, look and
    /// attack so that only the owner steers the unit.
    /// </summary>
    void Start () {
		rootTransform = transform.root;
        myUnitInfo = GetComponent<UnitInfo>();
        tno = GetComponent<TNObject>();
        pftno = GetComponent<PFTNObject>();

        if (!IsMine ())
		{

			// if this unit is not mine then it should not move on local
			// the behaviors
			if (movement != null)
				movement.enabled = false;

			if (look != null)
				look.enabled = false;

			if (attack != null)
				attack.enabled = false;
			
		}

        // The perception state carries this agent and its audio so objects handed the state, such
        // as the death actuator, can reach them.
        info.agent = this;
        info.audio = audioScript;

        foreach (PerceptronScript perceptron in perceptrons)
        {
            perceptron.SetAgent(this);
        }

        // Ends in NONE; on the owner this already sends the first mode to the other peers.
        SwitchToIdle();
	}
	
	/// <summary>
	/// The owner perceives before it decides, so decisions use this frame's data. Other copies skip
	/// both and take their mode from netSwitchMode, but they still read UnitInfo so a copy whose
	/// health reaches zero enters death itself. Actuators run on every copy, so animation and
	/// turret aim show everywhere.
	/// </summary>
	void Update () {

		CleanPerceptions ();

		if (IsMine ()) {
            Perceive();

            Decide();
        } else {
            myUnitInfo.Perceive(info);
			if (info.isDead && state != ActionState.DEATH) 
				SwitchToModeDeath();
		}

       RunActuators();

	}

	/// <summary>
	/// Asks the active network backend whether this peer owns the object; both network components
	/// were cached in Start, but only the one matching GetNetImpl is read.
	/// </summary>
	private bool IsMine()
	{

		if (BGUtilities.GetNetImpl () == NetImpl.TNET) {
			return tno.isMine;
		}
		else {
			return pftno.isMine;
		}
	}
 


	/// <summary>
	/// Clears the arrival flag so Decide does not treat the new point as already reached, then
	/// heads for it.
	/// </summary>
	public void SetRallyPoint(GameObject rally)
    {
        rallyPoint = rally;
        info.hasReachedRallyPoint = false;
        SwitchToModeDeploy();
    }

    /// <summary>
    /// The avoidTarget flag already in the perception state chooses between avoiding the target and
    /// approaching it.
    /// </summary>
    public void SetTarget(GameObject target)
    {
        info.targetUnit = target;
        if (info.ShouldAvoidTarget())
            SwitchToModeAvoid();
        else
            SwitchToModeApproach();
    }

    /// <summary>
    /// With deployment orders, the unit resumes whichever leg it has not finished, the rally point
    /// first and then dispersal; without orders, or with both legs done, the mode is left unchanged
    /// here.
    /// </summary>
    public void ReleaseTarget()
    {
        info.targetUnit = null;
        if (info.HasDeploymentOrders())
        {
            if (!info.hasReachedRallyPoint)
                SwitchToModeDeploy();
            else if (!info.HasReachedDispersePoint())
                SwitchToModeDisperse();
        }
    }

    /// <summary>
    /// On arrival, notifies RuleController with the rally point and this unit, and clears the
    /// special-action-on-deploy flag.
    /// </summary>
    public void ReachedRallyPoint(bool hasReached)
    {
        info.hasReachedRallyPoint = hasReached;
        if (hasReached)
        {
            RuleController.Instance.UnitCollisionOccurred(info.rallyPoint, this.gameObject);
            info.specialActionOnDeploy = false;
        }
    }

    private void CleanPerceptions()
    {
    }

	/// <summary>
	/// UnitInfo always refreshes death, dispersal offset and killer. The mode then decides which
	/// perceptrons run: a unit closing on or fighting a target updates only the target perceptron,
	/// and the ranged-attack and death modes run none.
	/// </summary>
	private void Perceive() 
	{
        myUnitInfo.Perceive(info);
        switch (state)
        {
            case ActionState.ATTACK_TARGET_MELEE:
                SafePerceive(targetDetection, info);
                break;
            case ActionState.ATTACK_TARGET_RANGED:
                break;
            case ActionState.DEATH:
                break;
            case ActionState.DISPERSE:
                SafePerceive(unitDetection, info);
                SafePerceive(avoidDetection, info);
                SafePerceive(disperseDetection, info);
                break;
            case ActionState.MOVE_TO_AVOID:
                SafePerceive(unitDetection, info);
                SafePerceive(avoidDetection, info);
                break;
            case ActionState.MOVE_TO_RALLY:
                SafePerceive(unitDetection, info);
                SafePerceive(avoidDetection, info);
                SafePerceive(rallypointDetection, info);
                break;
            case ActionState.MOVE_TO_TARGET:
                SafePerceive(targetDetection, info);
                break;
            default:
                SafePerceive(unitDetection, info);
                SafePerceive(avoidDetection, info);
                break;
        }
    }

    private void Decide()
    {
        // this should be an interrupt
        if (info.isDead && state != ActionState.DEATH)
        {
            SwitchToModeDeath();
        }

        // After a death switch the state is DEATH, so this switch does nothing on that frame; NONE
        // has no branch here, so leaving idle takes a call to one of the public mode methods.
        switch (state)
        {
            // Losing the target ends the fight in idle; drifting out of melee range goes back to
            // approaching.
            case ActionState.ATTACK_TARGET_MELEE:
                if (!info.HasTarget())
                {
                    SwitchToIdle();
                }
                else
                {
                    if (!info.HasReachedMeleeRange())
                    {
                        SwitchToModeApproach();
                    }
                }
                break;

            case ActionState.ATTACK_TARGET_RANGED:
                break;
            case ActionState.DEATH:
                break;
            // A target interrupts dispersal; otherwise, reaching the dispersal point ends in idle.
            case ActionState.DISPERSE:
                if (info.HasTarget())
                {
                    if (info.ShouldAvoidTarget())
                        SwitchToModeAvoid();
                    else
                        SwitchToModeApproach();
                }
                else if (info.HasReachedDispersePoint())
                {
                    SwitchToIdle();
                }
                break;
            case ActionState.MOVE_TO_AVOID:
                // stop avoiding
                if (!info.ShouldAvoidTarget())
                {
                    SwitchToIdle();
                }
                break;

            case ActionState.MOVE_TO_RALLY:

                // there is a target so deal with it
                if (info.HasTarget())
                {
                    if (info.ShouldAvoidTarget())
                        SwitchToModeAvoid();
                    else
                        SwitchToModeApproach();
                }
                else
                {

                    // if we arrived we switch to disperse
                    // mode
                    if (info.HasArrivedAtDeployment())
                    {
                        SwitchToModeDisperse();
                    }
                }

                break;

            // With no target, the unit returns to unfinished deployment, or to idle when it has no
            // rally point; with a target, it starts melee once the target perceptron reports melee
            // range.
            case ActionState.MOVE_TO_TARGET:
                if (!info.HasTarget())
                {
                    if (info.HasDeploymentOrders())
                    {
                        if (!info.hasReachedRallyPoint)
                            SwitchToModeDeploy();
                        else if (!info.HasReachedDispersePoint())
                            SwitchToModeDisperse();
                    }
                    else
                    {
                        SwitchToIdle();
                    }
                }
                else
                {
                    if (info.HasReachedMeleeRange())
                    {
                        SwitchToModeAttackMelee();
                    }
                }
                break;
            default:
                break;
        }
	}

	/// <summary>
	/// Turret aim defaults to 100 units ahead of the root; for example, a root at (10,0,5) turned
	/// 90 degrees about Y aims at (110,0,5). Modes that have a target replace this with the
	/// target's position.
	/// </summary>
	private void RunActuators()
	{

		Vector3 turretTarget = rootTransform.position + (rootTransform.rotation * turretForward);
		switch (state)
        {
            // AttackTarget runs every frame in melee, and the attack animation plays whether or
            // not a target is present.
            case ActionState.ATTACK_TARGET_MELEE:
                if (info.HasTarget())
                {
                    turretTarget = info.targetUnit.transform.position;
                    AttackTarget();
                }
                if (animationScript != null)
                {
                    animationScript.AnimateAttack();
                }
                break;
            case ActionState.MOVE_TO_TARGET:
                if (info.HasTarget())
                {
                    turretTarget = info.targetUnit.transform.position;
                    ApproachTarget();
                    LookAt(info.targetUnit);
                    if (animationScript != null)
                    {
                        animationScript.AnimateMovement();
                    }
                }
                break;
            case ActionState.MOVE_TO_RALLY:
                if (info.HasDeploymentOrders())
                {
                    LookAt(info.rallyPoint);
                    MoveToDeployment();
                }
                if (animationScript != null)
                {
                    animationScript.AnimateMovement();
                }
                break;
            case ActionState.DISPERSE:
                if (info.HasDeploymentOrders())
                {
                    LookAt(info.MyDisperseTarget);
                    MoveToDispersePoint();
                }
                if (animationScript != null)
                {
                    animationScript.AnimateMovement();
                }
                break;
            // AnimateDeath is called every frame while dead; VehicleAnimationActuator guards
            // against repeated calls with its exploded flag.
            case ActionState.DEATH:
                if (animationScript != null)
                {
                    animationScript.AnimateDeath();
                }
                break;
            case ActionState.MOVE_TO_AVOID:
                if (info.HasTarget())
                {
                    LookAt(info.targetUnit);
                    AvoidTarget();
                }
                if (animationScript != null)
                {
                    animationScript.AnimateMovement();
                }
                break;
            default:
                if (animationScript != null)
                {
                    animationScript.AnimateIdle();
                }
                break;
        }

		if (turret != null) {
			turret.targetPos = turretTarget;
		}
	}

	#region Actuator Control Methods
    public void SwitchToModeAttackMelee()
    {
        SwitchToMode(ActionState.ATTACK_TARGET_MELEE);
        StopMoving();
    }

    /// <summary>
    /// Clears the dispersal flag so that, once the target is dropped, ReleaseTarget and Decide send
    /// the unit back to dispersing instead of treating it as done.
    /// </summary>
    public void SwitchToModeApproach()
    {
        SwitchToMode(ActionState.MOVE_TO_TARGET);
        info.hasReachedDispersePoint = false;
    }

    public void SwitchToModeDeploy()
    {
        SwitchToMode(ActionState.MOVE_TO_RALLY);
    }

    public void SwitchToModeDisperse()
    {
        SwitchToMode(ActionState.DISPERSE);
    }

    /// <summary>
    /// The integer Range returns 0 to 999, so an even draw picks left and an odd draw picks right;
    /// the side is chosen once per switch and kept while avoiding.
    /// </summary>
    public void SwitchToModeAvoid()
    {
        info.avoidDirection = (UnityEngine.Random.Range(0, 1000) % 2 == 0) ? left : right;
        SwitchToMode(ActionState.MOVE_TO_AVOID);
    }

    /// <summary>
    /// Death audio plays only when an animation actuator exists, since it sits inside that check;
    /// OnDeath then passes the perception state to the death actuator.
    /// </summary>
    public void SwitchToModeDeath()
    {
        SwitchToMode(ActionState.DEATH);
        StopMoving();
        if (animationScript != null)
        {
            animationScript.AnimateDeath();
            PlayAudio(UnitAudioScript.AudioType.Death);
        }
        OnDeath();
    }

    public void SwitchToIdle()
    {
        SwitchToMode(ActionState.NONE);
        StopMoving();
    }

    /// <summary>
    /// Sets the mode locally, then, only on the owning copy, sends it as RFC 101 to the other peers
    /// through whichever backend GetNetImpl selects; receiving copies are not owners, so they do
    /// not send it on.
    /// </summary>
    private void SwitchToMode(ActionState mode)
	{		
		state = mode;		
		// NET CALL: the other peers' copies follow the state (netSwitchMode)
		if (BGUtilities.GetNetImpl() == NetImpl.TNET)
		{
			if (tno != null && tno.isMine)
				tno.Send(101, TNet.Target.Others, mode);
		}
		else if (pftno != null && pftno.isMine)
			pftno.Send(101, PFTNet.Target.Others, mode);



	}

    // NET CALL when the player switches state
    [TNet.RFC(101)]
    [PFTNet.RFC(101)]
    private void netSwitchMode(ActionState mode)
    {
        // DEATH runs the full death sequence once: stop, animation, audio and OnDeath. Any other
        // mode only sets the field, so side effects of the local switch methods, such as stopping
        // or picking an avoid side, are not repeated here.
        if (mode == ActionState.DEATH && state != ActionState.DEATH)
            SwitchToModeDeath();
        else
            state = mode;
    }

	// movement actuators
	protected void StopMoving()
	{

		// The movement helpers check enabled, which Start turns off on copies this peer does not
		// own, so they do nothing there.
		if (movement != null && movement.enabled)
			movement.Stop ();
	}


	protected void ApproachTarget()
	{
		if (movement != null && movement.enabled)
			movement.MoveTowardTargetUnit (info.targetUnit);

	}

    protected void MoveToDeployment()
    {
        if (movement != null && movement.enabled)
        {
            movement.MoveTowardDeployment(info.rallyPoint);
        }
    }

    protected void MoveToDispersePoint()
    {
        if (movement != null && movement.enabled)
        {
            movement.DisperseFromDeployment(info.rallyPoint, info.disperseOffset);
        }
    }

    /// <summary>
    /// Aims at a point one unit to the chosen side in the root's local frame, recomputed every
    /// frame, so the unit keeps sliding sideways while it avoids.
    /// </summary>
    protected void AvoidTarget()
    {

        if (movement != null && movement.enabled)
            movement.MoveTowards(rootTransform.position + (rootTransform.rotation * info.avoidDirection));
    }

    /// <summary>
    /// Fires the turret only when an attack actuator exists; both are called every frame during
    /// melee.
    /// </summary>
    protected void AttackTarget()
	{
		if (attack != null) {
            if (turret != null) turret.Fire();
            attack.AttackUnit (info.targetUnit);
        }
		
	}

	/// <summary>
	/// Skips a null object, leaving the previous look target in place.
	/// </summary>
	protected void LookAt(GameObject obj)
	{
		if (look != null && look.enabled && obj != null)
			look.lookAtTarget = obj.transform;
	}

	protected void LookAt(Vector3 position)
	{
		if (look != null && look.enabled)
			look.lookAtPosition = position;
	}
	#endregion

    protected void OnDeath()
    {
        if (death != null)
        {
            death.OnDeath(info);
        }
    }

    protected void PlayAudio(UnitAudioScript.AudioType type)
    {
        if (audioScript != null)
        {
            audioScript.playRandomClipOfType(type);
        }
    }

    protected void PlayAttackSound()
    {
        PlayAudio(UnitAudioScript.AudioType.Shoot);
    }

    protected void SafePerceive(PerceptronScript perceptron, PerceptionState info)
    {
        if (perceptron != null)
        {
            perceptron.Perceive(info);
        }
    }
}
