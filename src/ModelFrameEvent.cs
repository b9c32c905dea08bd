/*
 * Turns animation events fired by a character model's Animator into gameplay, effect, camera,
 * sound and UI actions, and times the normal-attack combo for the player's own role.
 * PlayEffectForObject binds the caster, target, destination and skill for a cast, resets the hit
 * counters and calls BreakCurrentSkill, so anything the previous skill switched on is switched off
 * first. Handlers that turn something on append their matching off-handler to skillExit, and the
 * off-handlers remove themselves, so an interrupted skill still restores its state. bMyRole, set
 * by SetIdent, decides which hooks InitAnimState installs on the state-machine behaviours, so
 * SetIdent must run before InitAnimState, which is called from Start.
 */
using static LogSystem;
using System;
using System.Collections.Generic;
using UnityEngine;
using Galletro.Client.Logic;

public class ModelFrameEvent : MonoBehaviour
{
	private Animator _animator;

	/// <summary>
	/// Multicast run with a null event by BreakCurrentSkill. It holds the off-handlers registered
	/// by the on-handlers below, for example OnFBXBlurClose after OnFBXBlurOpen.
	/// </summary>
	private OnSkillExit skillExit;

	private string _PlayerIdentStr;

	private CGameObject mCObj;

	private CGameObject mTargetObj;

	/// <summary>
	/// Destination point passed to hit handling. PlayEffectForObject sets it and SetEffect resets
	/// it to zero.
	/// </summary>
	private Vector3 mDest = Vector3.zero;

	private ModelBlur modelBlur;

	/// <summary>
	/// True until the first normal attack of a chain is cast from CanReserveNextAtk. Idle-enter
	/// sets it back to true.
	/// </summary>
	private bool bFirstAttack = true;

	/// <summary>
	/// mAttackStartTime, mAttackBetterTime and mAttackEndTime are realtimeSinceStartup stamps
	/// written by OnAttackStart, OnAttackBetter and OnAttackEnd. Zero means that point has not been
	/// reached in the current attack.
	/// </summary>
	private float mAttackStartTime;

	private float mAttackBetterTime;

	private float mAttackEndTime;

	[HideInInspector]
	public bool bReserveNextAttack;

	[HideInInspector]
	public bool bIgnoreEvent;

	private RunBehaviour[] runBehaviours;

	private IdleBehaviour[] idleBehaviours;

	private AttackBehaviour[] attackBehaviours;

	private bool bMyRole;

	private ParticleSystem[] runEffs;

	private GameObject effectObj;

	private SkillInfo curSkillInfo;

	private SkillRangeInfo curSkillRangeInfo;

	private GameObject role;

	/// <summary>
	/// Per skill ID, the index of the last hit event. It is set to -1 at cast time so the first
	/// OnSkillHit yields 0.
	/// </summary>
	private Dictionary<string, int> HitIndexDict = new Dictionary<string, int>();

	[HideInInspector]
	public bool bAvoidExecuteFunCall;

	[HideInInspector]
	public bool bAttackMove;

	/// <summary>
	/// Local offset given to the run particle while the role is on a mount, in place of the zero
	/// position used on foot.
	/// </summary>
	private Vector3 effectPosOnMount = new Vector3(0f, -3.3f, 0f);

	private float syncServerTime;

	/// <summary>
	/// Damage records keyed by hit index. PushHitSkillRangeInfo buffers them while
	/// bClientSimulation is true, and the matching hit event replays them for roles other than the
	/// player's own.
	/// </summary>
	private readonly Dictionary<int, AttackedData> attackedDataDic = new Dictionary<int, AttackedData>();

	/// <summary>
	/// Combo skill queued by ClickNormalAtk and cast at OnAttackBetter. An empty string means
	/// nothing is queued.
	/// </summary>
	private string nextSkillName = string.Empty;

	/// <summary>
	/// Camera culling mask saved by OnFullScreenBlackStart and restored by OnFullScreenBlackEnd.
	/// </summary>
	private int oldMask;

	private FarSkillAttack _fsa;

	private SkillControl sc;

	private SkillProcessControl spc;

	private int _CurrentHitIndex;

	/// <summary>
	/// PlayEffectForObject sets this to false for projectile skills, which makes
	/// PushHitSkillRangeInfo play damage at once instead of buffering it.
	/// </summary>
	private bool bClientSimulation = true;

	/// <summary>
	/// Makes ShowShanBiGuide run at most once per component.
	/// </summary>
	private bool haveDoShanbiGuide;

	public FarSkillAttack FSA
	{
		get
		{
			return this._fsa;
		}
	}

	/// <summary>
	/// For projectile skills this reads the static SkillProjectile.hitIndex, which
	/// PlayEffectForObject resets to -1. Otherwise it returns the index last set by the hit
	/// handlers here.
	/// </summary>
	public int CurrentHitIndex
	{
		get
		{
			if (this.curSkillInfo != null && this.curSkillInfo.deliverMethod == DeliveryMethod.Projectile)
			{
				return SkillProjectile.hitIndex;
			}
			return this._CurrentHitIndex;
		}
	}

	/// <summary>
	/// True when there is no bound object or the object has no dynamic unit. Handlers that check it
	/// do nothing in that case.
	/// </summary>
	public bool HandleAnimatorEvent
	{
		get
		{
			return this.mCObj == null || this.mCObj.mDynamicUnit == null;
		}
	}

	/// <summary>
	/// Prepares for a new cast; a null skill leaves all state untouched. A normal attack also
	/// clears the three combo timestamps and the queued skill. A projectile skill finds or adds a
	/// FarSkillAttack component and turns client simulation off.
	/// </summary>
	public void PlayEffectForObject(CGameObject mcObj, CGameObject mtargetObj, Vector3 dest, SkillInfo skillInfo)
	{
		if (skillInfo == null)
		{
			return;
		}
		this.mCObj = mcObj;
		this.mTargetObj = mtargetObj;
		this.mDest = dest;
		this.curSkillInfo = skillInfo;
		// Damage buffered for the previous cast must not be replayed by this cast's hit events.
		this.attackedDataDic.Clear();
		if (skillInfo.Type == SkillT.NormalAttack)
		{
			this.mAttackStartTime = 0f;
			this.mAttackEndTime = 0f;
			this.mAttackBetterTime = 0f;
			this.SetNextSkillName(string.Empty);
		}
		this.bClientSimulation = true;
		if (skillInfo.deliverMethod == DeliveryMethod.Projectile)
		{
			SkillProjectile.hitIndex = -1;
			if (this._fsa == null)
			{
				this._fsa = base.GetComponent<FarSkillAttack>();
				if (this._fsa == null)
				{
					this._fsa = base.gameObject.AddComponent<FarSkillAttack>();
				}
			}
			this.bClientSimulation = false;
		}
		// Setting -1 makes the first OnSkillHit of this skill produce hit index 0.
		if (this.HitIndexDict.ContainsKey(skillInfo.ID))
		{
			this.HitIndexDict[skillInfo.ID] = -1;
		}
		else
		{
			this.HitIndexDict.Add(skillInfo.ID, -1);
		}
		// Runs the off-handlers left in skillExit by the previous skill before this skill's events
		// arrive.
		this.BreakCurrentSkill();
	}

	/// <summary>
	/// Rebinds only the object and clears the destination. Target and skill stay as the last cast
	/// set them.
	/// </summary>
	public void SetEffect(CGameObject mcObj)
	{
		this.mCObj = mcObj;
		this.mDest = Vector3.zero;
	}

	/// <summary>
	/// OnEnable runs before Start, so the animator is cached for calls such as SetPlayObj that can
	/// arrive before Start.
	/// </summary>
	private void OnEnable()
	{
		this._animator = base.GetComponent<Animator>();
	}

	/// <summary>
	/// InitAnimState reads bMyRole, so the hooks installed here depend on SetIdent having been
	/// called before Start.
	/// </summary>
	private void Start()
	{
		this.sc = Instance.Get<SkillControl>();
		this.spc = Instance.Get<SkillProcessControl>();
		this._animator = base.GetComponent<Animator>();
		this.modelBlur = base.GetComponent<ModelBlur>();
		if (this.modelBlur != null)
		{
			// Blur stays off until OnFBXBlurOpen calls ModelBlur.Enable.
			this.modelBlur.enabled = false;
		}
		this.InitAnimState();
	}

	/// <summary>
	/// Binds the object. If its Dead property reads 1, the model cross-fades with zero duration to
	/// the die state at normalized time 0.95, so it shows near the end of the death pose.
	/// </summary>
	public void SetPlayObj(CGameObject cObj)
	{
		this.mCObj = cObj;
		if (this.mCObj.mDataObject != null)
		{
			int dead = 0;
			this.mCObj.mDataObject.QueryPropInt("Dead", ref dead);
			if (dead == 1 && this._animator != null)
			{
				this._animator.CrossFade(ActionName.AC_DIE, 0f, 0, 0.95f);
			}
		}
	}

	/// <summary>
	/// Installs callbacks on the Animator's state-machine behaviours. The own role gets run
	/// particles, the collection effect and idle resets. Other roles get their attack callbacks
	/// cleared and a minimal idle reset. Nothing is installed if there is no animator or no idle
	/// behaviour array.
	/// </summary>
	public void InitAnimState()
	{
		if (this._animator != null)
		{
			this.idleBehaviours = this._animator.GetBehaviours<IdleBehaviour>();
			if (this.idleBehaviours == null)
			{
				return;
			}
			this.attackBehaviours = this._animator.GetBehaviours<AttackBehaviour>();
			this.runBehaviours = this._animator.GetBehaviours<RunBehaviour>();
			RideIdleBehaviour behaviour = this._animator.GetBehaviour<RideIdleBehaviour>();
			if (behaviour != null)
			{
				// Entering ride idle only syncs the ride position when the object is flagged ready
				// to ride.
				behaviour.Enter = delegate
				{
					if (this.mCObj.mReadyRide)
					{
						this.OnRoleRideEnd();
					}
				};
			}
			RideUpBehaviour[] behaviours = this._animator.GetBehaviours<RideUpBehaviour>();
			for (int i = 0; i < behaviours.Length; i++)
			{
				RideUpBehaviour rideUpBehaviour = behaviours[i];
				// When mounting finishes, a role object gets camera following, joystick control
				// and a hidden arrow back, and every object's ride position is synced.
				rideUpBehaviour.ae = delegate
				{
					if (this.mCObj is CRoleObject)
					{
						FirstPersonCameraControl firstPersonCameraControl = Instance.Get<FirstPersonCameraControl>();
						if (firstPersonCameraControl != null)
						{
							firstPersonCameraControl.FollowingTarget = true;
						}
						this.mCObj.JoyControl = true;
						ObjectManager.mRole.HideRoleArrow();
					}
					this.OnRoleRideEnd();
				};
			}
			RunBehaviour[] runs = this.runBehaviours;
			for (int i = 0; i < runs.Length; i++)
			{
				RunBehaviour runBehaviour = runs[i];
				runBehaviour.bMyRole = this.bMyRole;
				if (this.bMyRole)
				{
					// Slot 1 holds the water particle and slot 0 the dust particle, as filled by
					// OnLoadRunEffAssetCallback. The move-effect state is set before the check, so
					// it is set even while the particles are not both loaded.
					runBehaviour.animatorEnter = delegate
					{
						Instance.Get<BufferDataView>().SetMoveEffectState(true);
						if (this.runEffs == null || this.runEffs.Length != 2)
						{
							return;
						}
						if (this.runEffs[0] == null || this.runEffs[1] == null)
						{
							return;
						}
						// Underwater plays the water particle and stops dust; on land it does the
						// reverse. Either one is offset when mounted.
						if (ObjectManager.mRole.mDynamicUnit.underwater)
						{
							if (ObjectManager.mRole.isOnMount)
							{
								this.runEffs[1].transform.localPosition = this.effectPosOnMount;
							}
							else
							{
								this.runEffs[1].transform.localPosition = Vector3.zero;
							}
							this.runEffs[1].Play();
							this.runEffs[0].Stop();
						}
						else
						{
							if (ObjectManager.mRole.isOnMount)
							{
								this.runEffs[0].transform.localPosition = this.effectPosOnMount;
							}
							else
							{
								this.runEffs[0].transform.localPosition = Vector3.zero;
							}
							this.runEffs[1].Stop();
							this.runEffs[0].Play();
						}
					};
					// Stops both particles and returns the dust particle to its zero position when
					// the run state exits.
					runBehaviour.animatorExit = delegate
					{
						if (this.runEffs != null && this.runEffs.Length == 2)
						{
							if (this.runEffs[0] == null || this.runEffs[1] == null)
							{
								return;
							}
							if (this.runEffs[1].isPlaying)
							{
								this.runEffs[1].Stop();
							}
							if (this.runEffs[0].isPlaying)
							{
								this.runEffs[0].Stop();
							}
							this.runEffs[0].transform.localPosition = Vector3.zero;
						}
						if (this.bMyRole)
						{
							Instance.Get<BufferDataView>().SetMoveEffectState(false);
						}
					};
					// Runs every frame of the run state, so crossing into or out of water mid-run
					// swaps the particles. Play and Stop only fire on a change of state, so a
					// playing system is not restarted each frame.
					runBehaviour.animatorUpdate = delegate
					{
						if (this.runEffs != null && this.runEffs.Length == 2)
						{
							if (this.runEffs[0] == null || this.runEffs[1] == null)
							{
								return;
							}
							if (ObjectManager.mRole.mDynamicUnit.underwater)
							{
								if (ObjectManager.mRole.isOnMount)
								{
									this.runEffs[1].transform.localPosition = this.effectPosOnMount;
								}
								else
								{
									this.runEffs[1].transform.localPosition = Vector3.zero;
								}
								if (this.runEffs[1].isStopped)
								{
									this.runEffs[1].Play();
								}
								if (this.runEffs[0].isPlaying)
								{
									this.runEffs[0].Stop();
								}
							}
							else
							{
								if (ObjectManager.mRole.isOnMount)
								{
									this.runEffs[0].transform.localPosition = this.effectPosOnMount;
								}
								else
								{
									this.runEffs[0].transform.localPosition = Vector3.zero;
								}
								if (this.runEffs[1].isPlaying)
								{
									this.runEffs[1].Stop();
								}
								if (this.runEffs[0].isStopped)
								{
									this.runEffs[0].Play();
								}
							}
						}
						// Also lets a battle run fall back to normal locomotion once the fight
						// state clears.
						this.RebackToIdleState();
					};
				}
			}
			if (this.bMyRole)
			{
				if (this.runEffs == null)
				{
					// Both loads share one callback, which tells the assets apart by whether the
					// name contains "Water".
					Instance.Get<EffectControl>().LoadEffectAsset("EPublic_Dust01", new AssetCallBack(this.OnLoadRunEffAssetCallback), true);
					Instance.Get<EffectControl>().LoadEffectAsset("EPublic_Water01", new AssetCallBack(this.OnLoadRunEffAssetCallback), true);
				}
				CollectionBehaviour collectionBehaviour = this._animator.GetBehaviour<CollectionBehaviour>();
				if (collectionBehaviour != null)
				{
					collectionBehaviour.Enter = delegate
					{
						Instance.Get<EffectControl>().PlayEffect("EModel_TaskItem01", ObjectManager.mRole, -1f, 1f, 0f, delegate(GameObject arg)
						{
							// The spawned effect is kept so the Exit hook can destroy it.
							this.effectObj = arg;
						});
					};
					collectionBehaviour.Exit = delegate
					{
						if (this.effectObj != null)
						{
							EffectControl.DestroyEffect(this.effectObj);
						}
					};
				}
				IdleBehaviour[] idles = this.idleBehaviours;
				for (int i = 0; i < idles.Length; i++)
				{
					IdleBehaviour idleBehaviour = idles[i];
					if (idleBehaviour == null)
					{
						// The loop stops at the first null entry, so later behaviours get no
						// hooks.
						break;
					}
					// Entering idle ends the attack chain. It clears the timestamps, the last
					// skill, the skill, float and hit-recover flags and the reservation, and
					// re-arms bFirstAttack so the next press starts a new chain.
					idleBehaviour.OnAnimatorIdleEnter = delegate
					{
						this.mAttackEndTime = 0f;
						this.mAttackStartTime = 0f;
						this.sc.mLastSkillInfo = null;
						if (this.mCObj != null && this.mCObj.mDataObject != null && this.mCObj.mDynamicUnit != null && this.mCObj is CRoleObject)
						{
							this.mCObj.IsPlaySkill = false;
							this.mCObj.bFloat = false;
							this.mCObj.bHitRecover = false;
							// 8 is the speed used unless the MoveSpeed property query writes
							// another value.
							float moveSpeed = 8f;
							this.mCObj.mDataObject.QueryPropFloat("MoveSpeed", ref moveSpeed);
							if (this.mCObj.mDynamicUnit != null)
							{
								this.mCObj.mDynamicUnit.speed = moveSpeed;
							}
							if (ObjectManager.mRole != null)
							{
								ObjectManager.mRole.OnPropFightStateChange(string.Empty);
							}
						}
						this.bReserveNextAttack = false;
						this.bFirstAttack = true;
					};
					idleBehaviour.OnAnimatorIdleUpdate = delegate
					{
						this.RebackToIdleState();
						if (this._animator == null)
						{
							return;
						}
						AnimatorStateInfo currentAnimatorStateInfo = this._animator.GetCurrentAnimatorStateInfo(0);
						// The integer part of normalizedTime must be divisible by 5. For example,
						// 5.3 and 0.4 pass and 6.1 does not, and the role level must also be at
						// least 15.
						if (currentAnimatorStateInfo.IsName("Idle") && (int)currentAnimatorStateInfo.normalizedTime % 5 == 0 && ObjectManager.mRole.mLevel >= 15)
						{
							this._animator.SetFloat("Time", currentAnimatorStateInfo.normalizedTime);
						}
					};
				}
			}
			else
			{
				// For other roles the attack callbacks are removed and idle entry only clears the
				// skill and hit-recover flags.
				AttackBehaviour[] attacks = this.attackBehaviours;
				for (int i = 0; i < attacks.Length; i++)
				{
					AttackBehaviour attackBehaviour = attacks[i];
					if (attackBehaviour != null)
					{
						attackBehaviour.ac = null;
					}
				}
				IdleBehaviour[] idles = this.idleBehaviours;
				for (int i = 0; i < idles.Length; i++)
				{
					IdleBehaviour idleBehaviour = idles[i];
					if (idleBehaviour != null)
					{
						idleBehaviour.OnAnimatorIdleEnter = delegate
						{
							if (this.mCObj != null)
							{
								this.mCObj.IsPlaySkill = false;
								this.mCObj.bHitRecover = false;
							}
						};
					}
				}
			}
		}
	}

	/// <summary>
	/// Called once per loaded run asset. The first call creates the two-slot array. A null or
	/// missing asset leaves its slot null, and the run hooks then do nothing.
	/// </summary>
	private void OnLoadRunEffAssetCallback(params object[] args)
	{
		if (this.runEffs == null)
		{
			this.runEffs = new ParticleSystem[2];
		}
		GameObject gameObject = (GameObject)args[0];
		if (gameObject != null && this._animator != null)
		{
			// The particle is parented under the model with identity local transform so it follows
			// the model's feet.
			gameObject.transform.parent = this._animator.transform;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			if (gameObject.name.Contains("Water"))
			{
				this.runEffs[1] = gameObject.GetComponentInChildren<ParticleSystem>();
				// Stopped at once so it plays only through the run hooks.
				this.runEffs[1].Stop();
			}
			else
			{
				this.runEffs[0] = gameObject.GetComponentInChildren<ParticleSystem>();
				this.runEffs[0].Stop();
			}
		}
	}

	public void SetListenTarget(GameObject role)
	{
		this.role = role;
	}

	/// <summary>
	/// Queues the next hit skill only when the press is accepted and nothing is queued yet.
	/// OnAttackBetter later casts it.
	/// </summary>
	public void ClickNormalAtk(float pressTime)
	{
		if (this.CanReserveNextAtk(pressTime) && string.IsNullOrEmpty(this.nextSkillName))
		{
			string hitSkillName = this.sc.GetHitSkillName();
			this.SetNextSkillName(hitSkillName);
		}
	}

	public void SetNextSkillName(string skillName)
	{
		this.nextSkillName = skillName;
	}

	/// <summary>
	/// pressTime must be on the realtimeSinceStartup clock. Example with start 10.0 and better
	/// 10.4: a press at 10.2 reserves and returns true, a press at 10.5 casts the next hit at once
	/// and returns false, and any press after a nonzero end time returns false.
	/// </summary>
	public bool CanReserveNextAtk(float pressTime)
	{
		// No attack is running. The first press casts the Attack1 skill, unless the role is
		// already playing a skill, and never reserves.
		if (this.mAttackStartTime == 0f)
		{
			if (this.bFirstAttack && !ObjectManager.mRole.IsPlaySkill)
			{
				string skillNameByKeyCode = Instance.Get<VirtualKeyControl>().GetSkillNameByKeyCode(CustomKeyCode.Attack1);
				this.sc.CastSkill(skillNameByKeyCode);
				this.bFirstAttack = false;
			}
			return false;
		}
		if (pressTime > this.mAttackStartTime && this.mAttackStartTime > 0f)
		{
			if (this.mAttackEndTime > 0f && pressTime > this.mAttackEndTime)
			{
				return false;
			}
			if (this.mAttackBetterTime > 0f && pressTime > this.mAttackBetterTime)
			{
				// Clearing the better time stops a second late press from casting again.
				this.mAttackBetterTime = 0f;
				string hitSkillName = this.sc.GetHitSkillName();
				this.sc.CastSkill(hitSkillName);
				return false;
			}
			this.bReserveNextAttack = true;
			return true;
		}
		return false;
	}

	public void SetIdent(string identStr)
	{
		this._PlayerIdentStr = identStr;
		// bMyRole is only computed here, so it reflects the player at the time of this call.
		this.bMyRole = this.isCurrentMainRole();
	}

	private bool isCurrentMainRole()
	{
		return Instance.Get<Game>().GetCore().IsPlayer(this._PlayerIdentStr);
	}

	public void OnAttackStart()
	{
		if (this.bMyRole)
		{
			this.mAttackStartTime = Time.realtimeSinceStartup;
			this.mAttackEndTime = 0f;
			this.mAttackBetterTime = 0f;
		}
	}

	public void OnAttackBetter()
	{
		if (this.bMyRole)
		{
			this.mAttackBetterTime = Time.realtimeSinceStartup;
			this.mAttackEndTime = 0f;
			// A queued combo skill is cast at the better point, and the better time is cleared so
			// a later press does not cast a second time.
			if (!string.IsNullOrEmpty(this.nextSkillName))
			{
				this.mAttackBetterTime = 0f;
				this.sc.CastSkill(this.nextSkillName);
				this.SetNextSkillName(string.Empty);
			}
		}
	}

	public void OnAttackEnd(AnimationEvent evt)
	{
		if (this.bMyRole)
		{
			PlayEffectInfo effectInfo = this.GetEffectInfo(evt);
			// An end event whose effect info differs from the object's current one is ignored, so
			// it cannot close the window of a different attack.
			if (effectInfo != this.mCObj.PlayEffectInfo)
			{
				return;
			}
			this.mAttackEndTime = Time.realtimeSinceStartup;
			this.mAttackStartTime = 0f;
			this.mAttackBetterTime = 0f;
			this.bReserveNextAttack = false;
		}
	}

	public void OnMoveStart(AnimationEvent evt)
	{
		if (this.bMyRole && this.bAttackMove)
		{
			Instance.Get<PlayEffectContorl>().OnPlayEffect(evt.intParameter, this.GetEffectInfo(evt), null, null);
		}
	}

	public void OnAttackDown()
	{
		if (this.mCObj != null && this.mCObj.mDynamicUnit != null && this.mCObj.mDynamicUnit.yMoveControl != null)
		{
			this.mCObj.mDynamicUnit.yMoveControl.SetYMoveStage(YMoveStage.AttackDown);
		}
	}

	public void OnFloatStart()
	{
		if (!this.HandleAnimatorEvent)
		{
			this.mCObj.bFloat = true;
		}
	}

	public void OnFloatEnd()
	{
		if (!this.HandleAnimatorEvent)
		{
			this.mCObj.bFloat = false;
		}
	}

	public void OnFadeOut()
	{
	}

	public void OnSubordinateSkillHit(AnimationEvent evt)
	{
		if (this.HandleAnimatorEvent)
		{
			return;
		}
		// The current skill's ID and the event's function name select the linked skill and hit
		// index.
		this.SubordinateAndMarkerSkill(this.curSkillInfo.ID, evt.functionName);
	}

	/// <summary>
	/// Looks up the subordinate template to get the hit index for the function name and the linked
	/// skill. It then counts a hit, resolves it with the linked skill's effect, and for other roles
	/// replays only the damage buffered under key 0.
	/// </summary>
	private void SubordinateAndMarkerSkill(string id, string functionName)
	{
		if (this.HandleAnimatorEvent)
		{
			return;
		}
		int hitFunIndex = 0;
		SubordinateSkill template = TemplateManager.GetTemplateData<SubordinateSkillData>().GetTemplate(id);
		if (template != null)
		{
			hitFunIndex = template.GetIndex(functionName);
			SkillInfo skillInfo = null;
			skillInfo = this.sc.GetSkillInfo(template.SkillId);
			if (skillInfo != null)
			{
				this._CurrentHitIndex++;
				PlayEffectInfo effectInfo = Instance.Get<PlayEffectContorl>().GetEffectInfo(skillInfo.Effect);
				this.spc.OnSkillHit(this.mCObj, this.mTargetObj, hitFunIndex, 0, effectInfo, this.mDest);
				AttackedData data;
				if (!this.bMyRole && this.attackedDataDic.TryGetValue(0, out data))
				{
					MessageHandler.PlayEffect(data.objectId, data.targetObjId, data.hurt, data.type);
				}
			}
		}
	}

	/// <summary>
	/// Advances the per-skill hit counter. After a cast sets it to -1, three hit events yield 0, 1
	/// and 2. Each value is stored back, mirrored into the current hit index, passed to hit
	/// resolution and used to replay buffered damage for other roles.
	/// </summary>
	public void OnSkillHit(AnimationEvent evt)
	{
		if (this.HandleAnimatorEvent)
		{
			return;
		}
		PlayEffectInfo effectInfo = this.GetEffectInfo(evt);
		if (effectInfo == null)
		{
			return;
		}
		SkillInfo skillInfoByName = null;
		if (skillInfoByName == null)
		{
			skillInfoByName = Instance.Get<SkillControl>().GetSkillInfo(effectInfo.skillId);
		}
		int hitIndex = 0;
		if (this.HitIndexDict.ContainsKey(effectInfo.skillId))
		{
			hitIndex = this.HitIndexDict[effectInfo.skillId];
		}
		else
		{
			// A skill never prepared by PlayEffectForObject also starts at -1, so its first hit is
			// 0.
			hitIndex = -1;
		}
		hitIndex++;
		this.HitIndexDict[effectInfo.skillId] = hitIndex;
		this._CurrentHitIndex = hitIndex;
		if (this.spc != null)
		{
			this.spc.OnSkillHit(this.mCObj, this.mTargetObj, skillInfoByName, hitIndex, this.mDest, effectInfo, evt.intParameter);
		}
		AttackedData data;
		if (!this.bMyRole && this.attackedDataDic.TryGetValue(hitIndex, out data))
		{
			MessageHandler.PlayEffect(data.objectId, data.targetObjId, data.hurt, data.type);
		}
	}

	public void OnSkillEnd(AnimationEvent evt)
	{
		if (this.HandleAnimatorEvent)
		{
			return;
		}
		if (this.bMyRole)
		{
			PlayEffectInfo effectInfo = this.GetEffectInfo(evt);
			// The skill flag is cleared when the ending effect matches the current one or either
			// is null. The animator sets switch to battle idle and run for every role.
			if (effectInfo == this.mCObj.PlayEffectInfo || this.mCObj.PlayEffectInfo == null || effectInfo == null)
			{
				this.mCObj.IsPlaySkill = false;
			}
		}
		this.mCObj.AnimatorStateChange(IdleType.BattleIdle, RunType.BattleRun);
	}

	public void OnCameraShake(AnimationEvent evt)
	{
		PlayEffectInfo effectInfo = this.GetEffectInfo(evt);
		if (this.mCObj is CRoleObject)
		{
			Instance.Get<PlayEffectContorl>().OnPlayEffect(evt.intParameter, effectInfo, null, null);
		}
		else if (this.mCObj is CNpcObject)
		{
			CNpcObject cNpcObject = this.mCObj as CNpcObject;
			// NPCs only shake the camera for NpcType 3, 8 or 2.
			if (cNpcObject.mNpcInfo.NpcType == 3 || cNpcObject.mNpcInfo.NpcType == 8 || cNpcObject.mNpcInfo.NpcType == 2)
			{
				Instance.Get<PlayEffectContorl>().OnPlayEffect(evt.intParameter, effectInfo, null, null);
			}
		}
	}

	public void OnCameraZoom(AnimationEvent evt)
	{
		if (this.bMyRole)
		{
			FirstPersonCameraControl firstPersonCameraControl = Instance.Get<FirstPersonCameraControl>();
			if (firstPersonCameraControl != null)
			{
				// Halts any coroutine running on the camera control before the zoom effect plays.
				firstPersonCameraControl.StopAllCoroutines();
			}
			Instance.Get<PlayEffectContorl>().OnPlayEffect(evt.intParameter, this.GetEffectInfo(evt), null, null);
		}
	}

	/// <summary>
	/// An object reference on the event wins and is cast to PlayEffectInfo. Without one, the info
	/// is looked up by the event's string parameter.
	/// </summary>
	private PlayEffectInfo GetEffectInfo(AnimationEvent evt)
	{
		PlayEffectInfo result;
		if (evt.objectReferenceParameter == null)
		{
			result = Instance.Get<PlayEffectContorl>().GetEffectInfo(evt.stringParameter);
		}
		else
		{
			result = (PlayEffectInfo)evt.objectReferenceParameter;
		}
		return result;
	}

	public void OnPlaySound(AnimationEvent evt)
	{
		Instance.Get<PlayEffectContorl>().OnPlayEffect(evt.intParameter, this.GetEffectInfo(evt), this.mCObj, null);
	}

	public void OnPlayVoice(AnimationEvent evt)
	{
		if (this.bMyRole)
		{
			Instance.Get<PlayEffectContorl>().PlaySound(this.mCObj, evt.stringParameter, true);
		}
	}

	public void OnPlaySndForCreateRole(AnimationEvent evt)
	{
		Instance.Get<SoundControl>().PlayObjectAudio(base.gameObject, evt.stringParameter, false);
	}

	public void OnRushMoveAttack(AnimationEvent evt)
	{
		if (this.bMyRole)
		{
			Instance.Get<PlayEffectContorl>().OnPlayEffect(evt.intParameter, this.GetEffectInfo(evt), this.mCObj, null);
		}
	}

	public void OnPlayEffect(AnimationEvent evt)
	{
		int index = 0;
		index = evt.intParameter;
		Instance.Get<PlayEffectContorl>().OnPlayEffect(index, this.GetEffectInfo(evt), this.mCObj, this.mTargetObj);
	}

	public void OnSubordinatePlayEffect(AnimationEvent evt)
	{
		this.MarkerAndSubordinatePlayEffect(this.curSkillInfo.ID, evt.functionName);
	}

	private void MarkerAndSubordinatePlayEffect(string id, string functionName)
	{
		if (this.HandleAnimatorEvent)
		{
			return;
		}
		PlayEffectInfo info = null;
		int effectIndex = 0;
		SubordinateSkill template = TemplateManager.GetTemplateData<SubordinateSkillData>().GetTemplate(id);
		if (template != null)
		{
			effectIndex = template.GetIndex(functionName);
			SkillInfo skillInfo = this.sc.GetSkillInfo(template.SkillId);
			if (skillInfo != null)
			{
				info = Instance.Get<PlayEffectContorl>().GetEffectInfo(skillInfo.Effect);
				Instance.Get<PlayEffectContorl>().OnPlayEffect(effectIndex, info, this.mCObj, this.mTargetObj);
			}
		}
	}

	public void OnSubordinatePlaySnd(AnimationEvent evt)
	{
		this.MarkerAndSubordinatePlayEffect(this.curSkillInfo.ID, evt.functionName);
	}

	public void OnAnimSlow(AnimationEvent evt)
	{
		// The float parameter becomes the animator speed. OnAnimSlowEnd, run from skillExit, and
		// BreakCurrentSkill for the own role set it back to 1.
		this._animator.speed = evt.floatParameter;
		this.skillExit = (OnSkillExit)Delegate.Combine(this.skillExit, new OnSkillExit(this.OnAnimSlowEnd));
	}

	public void OnAnimSlowEnd(AnimationEvent evt)
	{
		this._animator.speed = 1f;
		this.skillExit = (OnSkillExit)Delegate.Remove(this.skillExit, new OnSkillExit(this.OnAnimSlowEnd));
	}

	public void OnFBXBlurOpen(AnimationEvent evt)
	{
		if (!this.HandleAnimatorEvent)
		{
			if (this.modelBlur == null)
			{
				this.modelBlur = base.GetComponent<ModelBlur>();
			}
			if (this.modelBlur != null)
			{
				this.skillExit = (OnSkillExit)Delegate.Combine(this.skillExit, new OnSkillExit(this.OnFBXBlurClose));
				PlayEffectInfo effectInfo = this.GetEffectInfo(evt);
				int intParameter = evt.intParameter;
				// intParameter indexes the Effects array. Color and value1 to value4 configure the
				// blur, with value2 passed through Convert.ToBoolean.
				if (effectInfo != null && effectInfo.Effects != null && intParameter < effectInfo.Effects.Length)
				{
					EffectVo effectVo = effectInfo.Effects[intParameter];
					Color color = effectVo.color;
					this.modelBlur.Enable(this.mCObj, color, effectVo.value1, Convert.ToBoolean(effectVo.value2), effectVo.value3, effectVo.value4);
				}
			}
		}
	}

	public void OnFBXBlurClose(AnimationEvent evt)
	{
		// Removes itself first, so a call made through skillExit does not leave the handler
		// registered.
		this.skillExit = (OnSkillExit)Delegate.Remove(this.skillExit, new OnSkillExit(this.OnFBXBlurClose));
		if (!this.HandleAnimatorEvent)
		{
			if (this.modelBlur == null)
			{
				this.modelBlur = base.GetComponent<ModelBlur>();
			}
			if (this.modelBlur != null)
			{
				this.modelBlur.Disable();
			}
		}
	}

	public void OnFBXBlurSample()
	{
		if (!this.HandleAnimatorEvent)
		{
			if (this.modelBlur == null)
			{
				this.modelBlur = base.GetComponent<ModelBlur>();
			}
			if (this.modelBlur != null && this.modelBlur.isActiveAndEnabled)
			{
				// Requests an immediate sample only while the blur is active.
				this.modelBlur.immediatelySample = true;
			}
		}
	}

	/// <summary>
	/// Parameter 1 hides the name, moves the model to the invisible layer and registers itself on
	/// skillExit. Any other value shows the name and restores the object's own layer. A null event
	/// counts as 0, so the skillExit call undoes the hiding.
	/// </summary>
	public void OnFBXInvisible(AnimationEvent evt)
	{
		if (this.HandleAnimatorEvent)
		{
			return;
		}
		int invisible = 0;
		if (evt != null)
		{
			invisible = evt.intParameter;
		}
		if (invisible == 1)
		{
			this.skillExit = (OnSkillExit)Delegate.Combine(this.skillExit, new OnSkillExit(this.OnFBXInvisible));
		}
		else if (invisible == 0)
		{
			this.skillExit = (OnSkillExit)Delegate.Remove(this.skillExit, new OnSkillExit(this.OnFBXInvisible));
		}
		if (invisible == 1)
		{
			this.mCObj.SkillHideName();
		}
		else
		{
			this.mCObj.SkillShowName();
		}
		base.gameObject.SetLayerRecursively(((invisible == 1) ? GameLayer.Layer_Invisible : CGameObject.GetLayer(this.mCObj)), false);
		if (this._animator != null)
		{
			// AlwaysAnimate keeps the animator, and so its events, running while the model sits on
			// the invisible layer.
			this._animator.cullingMode = ((invisible == 1) ? AnimatorCullingMode.AlwaysAnimate : AnimatorCullingMode.CullUpdateTransforms);
		}
	}

	/// <summary>
	/// Needs a target set by SetListenTarget. The chosen effect plays at zero offset under that
	/// transform on the UI model layer.
	/// </summary>
	public void OnPlayPosEffect(AnimationEvent evt)
	{
		PlayEffectInfo effectInfo = this.GetEffectInfo(evt);
		if (this.role != null && effectInfo != null && effectInfo.Effects != null && evt.intParameter < effectInfo.Effects.Length)
		{
			EffectVo effectVo = effectInfo.Effects[evt.intParameter];
			if (effectVo != null)
			{
				Instance.Get<EffectControl>().PlayPosEffect(effectVo.id, Vector3.zero, GameLayer.Layer_UIModel, null, this.role.transform, 0f);
			}
		}
	}

	/// <summary>
	/// Returns null when the info or its Effects array is null, or when the index is past the end.
	/// </summary>
	public EffectVo GetEffectVO(int index, PlayEffectInfo effectInfo)
	{
		if (effectInfo != null && effectInfo.Effects != null && index < effectInfo.Effects.Length)
		{
			return effectInfo.Effects[index];
		}
		return null;
	}

	public void OnOpenTrailRender(AnimationEvent evt)
	{
		if (!this.HandleAnimatorEvent)
		{
			this.skillExit = (OnSkillExit)Delegate.Combine(this.skillExit, new OnSkillExit(this.OnCloseTrailRender));
			// The true argument also searches inactive children of the model.
			TrailRenderer componentInChildren = this.mCObj.mFBX.GetComponentInChildren<TrailRenderer>(true);
			if (componentInChildren != null)
			{
				componentInChildren.enabled = true;
			}
		}
	}

	public void OnCloseTrailRender(AnimationEvent evt)
	{
		this.skillExit = (OnSkillExit)Delegate.Remove(this.skillExit, new OnSkillExit(this.OnCloseTrailRender));
		if (!this.HandleAnimatorEvent)
		{
			TrailRenderer componentInChildren = this.mCObj.mFBX.GetComponentInChildren<TrailRenderer>(true);
			if (componentInChildren != null)
			{
				componentInChildren.enabled = false;
			}
		}
	}

	public void OnEnableMotionBlur(AnimationEvent evt)
	{
		if (!this.HandleAnimatorEvent && this.bMyRole)
		{
			this.skillExit = (OnSkillExit)Delegate.Combine(this.skillExit, new OnSkillExit(this.OnDisableMotionBlur));
			// Adds a MotionBlur component to the main camera the first time it is needed.
			MotionBlur motionBlur = GameScene.mainScene.mainCamera.GetComponent<MotionBlur>();
			if (motionBlur == null)
			{
				motionBlur = GameScene.mainScene.mainCamera.gameObject.AddComponent<MotionBlur>();
			}
			motionBlur.enabled = true;
		}
	}

	public void OnDisableMotionBlur(AnimationEvent evt)
	{
		this.skillExit = (OnSkillExit)Delegate.Remove(this.skillExit, new OnSkillExit(this.OnDisableMotionBlur));
		if (!this.HandleAnimatorEvent && this.bMyRole)
		{
			MotionBlur motionBlur = GameScene.mainScene.mainCamera.GetComponent<MotionBlur>();
			if (motionBlur != null)
			{
				motionBlur.enabled = false;
			}
		}
	}

	public void OnHideSkillBlackUI()
	{
	}

	private void OnSkillBlackEffect(PanelLogic panellogic, params object[] args)
	{
	}

	public void OnHideAllMainUI(AnimationEvent evt)
	{
		if (this.HandleAnimatorEvent)
		{
			return;
		}
		// Skipped while a close-camera panel is open. The own role also skips it while a task
		// dialogue is showing.
		if (UIManager.IsContainCloseCameraPanel())
		{
			return;
		}
		if (this.bMyRole && !UIManager.HasPanel<TaskDialoguePanel>())
		{
			this.skillExit = (OnSkillExit)Delegate.Combine(this.skillExit, new OnSkillExit(this.OnOpenAllMainUI));
			if (!UIManager.HasPanel<SkillBlackEffect>())
			{
				UIManager.CreatePanel<SkillBlackEffect>(true, new object[0]);
			}
			// The panel is created if absent, then OpenSkillBackCallBack activates it and shows it
			// with the event's int parameter.
			UIManager.CallPanelFunc<SkillBlackEffect>(new UIManager.OnCallView(this.OpenSkillBackCallBack), new object[]
			{
				evt.intParameter
			});
		}
	}

	private void OpenSkillBackCallBack(PanelLogic pView, params object[] args)
	{
		SkillBlackEffect panelScript = UIManager.GetPanelScript<SkillBlackEffect>();
		if (panelScript != null)
		{
			panelScript.gameObject.SetActive(true);
			panelScript.Show((int)args[0]);
		}
	}

	public void OnOpenAllMainUI(AnimationEvent evt)
	{
		this.skillExit = (OnSkillExit)Delegate.Remove(this.skillExit, new OnSkillExit(this.OnOpenAllMainUI));
		if (this.bMyRole)
		{
		}
	}

	public void OnShootBullet(AnimationEvent evt)
	{
		if (this.HandleAnimatorEvent)
		{
			return;
		}
		// The event must carry a SkillProjectileInfo. Its range is kept for PushHitSkillRangeInfo,
		// and it is fired only if a FarSkillAttack was set up for a projectile cast.
		SkillProjectileInfo skillProjectileInfo = (SkillProjectileInfo)evt.objectReferenceParameter;
		if (skillProjectileInfo != null)
		{
			if (this._fsa != null)
			{
				this.curSkillRangeInfo = skillProjectileInfo.skillRange;
				this._fsa.ExecuteProjectile(skillProjectileInfo, this.mCObj, this.mTargetObj, this.bMyRole);
			}
		}
		else
		{
			LogSystem.LogError(new object[]
			{
				"Shoot Bullet Not Found Data Obj"
			});
		}
	}

	public void BreakShootBullet(AnimationEvent evt)
	{
		if (this._fsa != null)
		{
			this._fsa.Destroy();
		}
	}

	public void OnShootBulletByOrder(AnimationEvent evt)
	{
		if (this._fsa != null)
		{
			this._fsa.ShootOrder();
		}
	}

	/// <summary>
	/// For the own role, stops speed evaluation on every attack behaviour and resets the animator
	/// speed. It then runs skillExit with a null event. Each registered handler either ignores the
	/// event or reads null as 0.
	/// </summary>
	public void BreakCurrentSkill()
	{
		if (this.bMyRole)
		{
			if (this.attackBehaviours == null)
			{
				return;
			}
			AttackBehaviour[] attacks = this.attackBehaviours;
			for (int i = 0; i < attacks.Length; i++)
			{
				AttackBehaviour attackBehaviour = attacks[i];
				attackBehaviour.StopEvaluateSpeed(false);
			}
			this._animator.speed = 1f;
		}
		if (this.skillExit != null)
		{
			// Delegates are immutable, so handlers removing themselves during this call do not
			// disturb the invocation in progress.
			this.skillExit(null);
		}
	}

	public void OnFullScreenBlackStart(AnimationEvent evt)
	{
		if (this.bMyRole)
		{
			Camera main = Camera.main;
			if (main != null)
			{
				main.backgroundColor = Color.black;
				// The mask is saved before it is narrowed to player, NPC, monster and effect
				// layers.
				this.oldMask = main.cullingMask;
				main.cullingMask = (GameLayer.Mask_Player | GameLayer.Mask_NPC | GameLayer.Mask_Monster | GameLayer.Mask_Effect);
				this.skillExit = (OnSkillExit)Delegate.Combine(this.skillExit, new OnSkillExit(this.OnFullScreenBlackEnd));
			}
		}
	}

	public void OnFullScreenBlackEnd(AnimationEvent evt)
	{
		if (this.bMyRole)
		{
			this.skillExit = (OnSkillExit)Delegate.Remove(this.skillExit, new OnSkillExit(this.OnFullScreenBlackEnd));
			if (Camera.main != null)
			{
				Camera.main.cullingMask = this.oldMask;
			}
		}
	}

	/// <summary>
	/// Called each frame from the idle and run hooks. Once a battle idle or run clip passes 0.9 of
	/// its loop (for example normalizedTime 3.95 repeats to 0.95) and FightState is 0, the object
	/// switches to normal idle and run and fires AC_Put.
	/// </summary>
	public void RebackToIdleState()
	{
		// Checking during a transition on layer 0 or 1 would read a state that is about to change.
		if (this._animator == null || this._animator.IsInTransition(0) || this._animator.IsInTransition(1))
		{
			return;
		}
		AnimatorStateInfo currentAnimatorStateInfo = this._animator.GetCurrentAnimatorStateInfo(0);
		if (currentAnimatorStateInfo.IsName("Idle Battle") || currentAnimatorStateInfo.IsName("Run Battle"))
		{
			if (Mathf.Repeat(currentAnimatorStateInfo.normalizedTime, 1f) > 0.9f)
			{
				int fightState = 0;
				if (this.mCObj != null && this.mCObj.mDataObject != null)
				{
					this.mCObj.mDataObject.QueryPropInt("FightState", ref fightState);
				}
				if (fightState == 0)
				{
					this.mCObj.AnimatorStateChange(IdleType.NormalIdle, RunType.NormalRun);
					this.mCObj.ap.PlayAnim(ActionName.AC_Put, AnimatorControllerParameterType.Trigger);
				}
			}
		}
	}

	public void DoAction(int animHash, CGameObject obj = null)
	{
		// An object passed in replaces the bound one before the action is forwarded.
		if (obj != null)
		{
			this.mCObj = obj;
		}
		if (this.mCObj != null)
		{
			this.mCObj.DoAction(animHash);
		}
	}

	public void ResetTrigger(int animHash)
	{
		// Triggers are only reset once the animator has initialized.
		if (this._animator != null && this._animator.isInitialized)
		{
			this._animator.ResetTrigger(animHash);
		}
	}

	public void SetActionValue(int animHash, float value)
	{
		if (this._animator != null)
		{
			this._animator.SetFloat(animHash, value);
		}
	}

	public void OnRoleRideEnd()
	{
		if (this.mCObj != null && this.mCObj.mMountBehaviour != null)
		{
			this.mCObj.mMountBehaviour.SyncRidePosForRoleModle(this.mCObj);
		}
	}

	/// <summary>
	/// With client simulation on, the record replaces any earlier one at the same index and waits
	/// for that hit event. For projectiles it plays the damage at once, using the range from the
	/// last OnShootBullet.
	/// </summary>
	public void PushHitSkillRangeInfo(int index, AttackedData data)
	{
		if (this.bClientSimulation)
		{
			if (this.attackedDataDic.ContainsKey(index))
			{
				this.attackedDataDic.Remove(index);
			}
			this.attackedDataDic.Add(index, data);
		}
		else
		{
			MessageHandler.PlayEffect(data.objectId, data.targetObjId, data.hurt, data.type);
			if (this.spc != null)
			{
				this.spc.PlayDamageAction(ObjectManager.FindObject(data.targetObjId), ObjectManager.FindObject(data.objectId), this.curSkillRangeInfo);
			}
		}
	}

	public void OnQingGongCameraPlay(AnimationEvent evt)
	{
		if (this.bMyRole)
		{
			if (this.HandleAnimatorEvent)
			{
				return;
			}
			EffectVo effectVO = this.GetEffectVO(evt.intParameter, this.GetEffectInfo(evt));
			if (effectVO == null)
			{
				return;
			}
			// The effect id names a camera clip. It is loaded once from the CameraAnim folder,
			// added to the camera's Animation component and played, and later calls play the clip
			// already added.
			string cameraName = effectVO.id;
			Animation animation = Camera.main.GetComponent<Animation>();
			if (animation == null)
			{
				animation = Camera.main.gameObject.AddComponent<Animation>();
				// A freshly added component must not play anything on its own.
				animation.playAutomatically = false;
			}
			string clipFolder = "Animation/CameraAnim/";
			if (animation.GetClip(cameraName) == null)
			{
				ResourceManagerEx.LoadRes(clipFolder + cameraName, delegate(object[] args)
				{
					if (args[0] == null)
					{
						return;
					}
					animation.AddClip(args[0] as AnimationClip, cameraName);
					animation.Play(cameraName);
				}, LoadedWeight.Low, TYPERES.ETE_ANIM);
			}
			else
			{
				animation.Play(cameraName);
			}
		}
	}

	public void OnPlayUIEffect(AnimationEvent evt)
	{
		// The end handler is registered before the panel is touched. The panel is created with the
		// effect id if missing, or told to play it if present.
		this.skillExit = (OnSkillExit)Delegate.Combine(this.skillExit, new OnSkillExit(this.OnPlayUIEffectEnd));
		EffectVo effectVO = this.GetEffectVO(evt.intParameter, this.GetEffectInfo(evt));
		SkillUIEffectPanel panelScript = UIManager.GetPanelScript<SkillUIEffectPanel>();
		if (panelScript == null)
		{
			UIManager.CreatePanel<SkillUIEffectPanel>(true, new object[]
			{
				effectVO.id
			});
		}
		else
		{
			panelScript.PlayerEff(effectVO.id);
		}
	}

	public void OnPlayUIEffectEnd(AnimationEvent evt)
	{
		this.skillExit = (OnSkillExit)Delegate.Remove(this.skillExit, new OnSkillExit(this.OnPlayUIEffectEnd));
		SkillUIEffectPanel panelScript = UIManager.GetPanelScript<SkillUIEffectPanel>();
		if (panelScript != null)
		{
			panelScript.HideEffect();
		}
	}

	public void OnRadialBlur(AnimationEvent evt)
	{
		if (this.bMyRole)
		{
			RadialBlur radialBlur = Camera.main.GetComponent<RadialBlur>();
			if (radialBlur == null)
			{
				radialBlur = Camera.main.gameObject.AddComponent<RadialBlur>();
			}
			if (radialBlur == null)
			{
				return;
			}
			int enable = 0;
			if (evt != null)
			{
				enable = evt.intParameter;
			}
			// 1 enables the blur and registers this handler. 0, including the null event from
			// skillExit, disables it and unregisters the handler.
			if (enable == 1)
			{
				this.skillExit = (OnSkillExit)Delegate.Combine(this.skillExit, new OnSkillExit(this.OnRadialBlur));
				radialBlur.enabled = true;
			}
			else if (enable == 0)
			{
				this.skillExit = (OnSkillExit)Delegate.Remove(this.skillExit, new OnSkillExit(this.OnRadialBlur));
				radialBlur.enabled = false;
			}
		}
	}

	public void OnIgnoreCollision(AnimationEvent evt)
	{
		if (this.HandleAnimatorEvent)
		{
			return;
		}
		int ignore = 0;
		if (evt != null)
		{
			ignore = evt.intParameter;
		}
		if (this.mCObj != null)
		{
			if (ignore == 1)
			{
				this.skillExit = (OnSkillExit)Delegate.Combine(this.skillExit, new OnSkillExit(this.OnIgnoreCollision));
			}
			else if (ignore == 0)
			{
				this.skillExit = (OnSkillExit)Delegate.Remove(this.skillExit, new OnSkillExit(this.OnIgnoreCollision));
			}
			// Only NPCs of type 3 or 2 are touched. While ignoring, their collider flag is off and
			// path collision is switched as well, and the null event from skillExit restores both.
			foreach (CGameObject sceneObj in ObjectManager.mObjects.Values)
			{
				if (sceneObj is CNpcObject)
				{
					CNpcObject cNpcObject = sceneObj as CNpcObject;
					if (cNpcObject.mNpcInfo.NpcType == 3 || cNpcObject.mNpcInfo.NpcType == 2)
					{
						cNpcObject.mDynamicUnit.isCollider = (ignore != 1);
						GameScene.mainScene.mapPath.SetDynamicCollisionForDynamic(cNpcObject.mDynamicUnit, ignore == 1);
					}
				}
			}
		}
	}

	public void PlayerWinDefeatSound(AnimationEvent evt)
	{
		int win = 0;
		if (evt != null)
		{
			win = evt.intParameter;
		}
		// 1 plays one UI sound, and any other value or a null event plays the other.
		if (win == 1)
		{
			SoundControl.PlayUIAudio(144);
		}
		else
		{
			SoundControl.PlayUIAudio(145);
		}
	}

	public void OnAnimatorStop(AnimationEvent evt)
	{
		if (this.bIgnoreEvent)
		{
			return;
		}
		// Freezes the animation unless events are being ignored.
		if (this._animator != null && this._animator.isInitialized)
		{
			this._animator.speed = 0f;
		}
	}

	public void OnBossWarningEffect(AnimationEvent evt)
	{
		EffectVo effectVO = this.GetEffectVO(evt.intParameter, this.GetEffectInfo(evt));
		if (effectVO != null)
		{
			// The value2 duration is only kept when bIgnoreEvent is true. Otherwise 0 is passed.
			float time = effectVO.value2;
			if (!this.bIgnoreEvent)
			{
				time = 0f;
			}
			Instance.Get<EffectControl>().PlayEffect(effectVO.id, this.mCObj, time, effectVO.value3, 0f, null);
		}
	}

	public void OnDestroy()
	{
		// References and projectile state go first, then the run particles and the hit
		// bookkeeping. BreakCurrentSkill then undoes any effect still registered on skillExit.
		this.DestroyRefObj();
		if (this.runEffs != null)
		{
			for (int i = 0; i < this.runEffs.Length; i++)
			{
				UnityEngine.Object.DestroyImmediate(this.runEffs[i]);
				this.runEffs[i] = null;
			}
		}
		this.runEffs = null;
		this.runBehaviours = null;
		this.HitIndexDict.Clear();
		this.attackedDataDic.Clear();
		this.BreakCurrentSkill();
	}

	public void DestroyRefObj()
	{
		this.mCObj = null;
		this.mTargetObj = null;
		if (this._fsa != null)
		{
			this._fsa.Destroy();
		}
	}

	public void ShowShanBiGuide()
	{
		// The flag is set even when the panel is absent, so the guide is attempted only once.
		if (this.haveDoShanbiGuide)
		{
			return;
		}
		PlayerMainPanel panelScript = UIManager.GetPanelScript<PlayerMainPanel>();
		if (panelScript != null)
		{
			panelScript.ShowShanbiBtn();
		}
		this.haveDoShanbiGuide = true;
	}
}
