/*
 * Spawns a skill's projectile effects and sets up how each one flies. Either ExecuteProjectile
 * overload reads the skill, stores the owner and effect id in fields, works out a start, target
 * and middle point for each projectile according to the move method, and passes them to
 * CreateProjectile. CreateProjectile settles the final start height and Bezier points, loads the
 * effect through EffectControl, and sets up a SkillProjectile on the loaded object. Projectiles
 * created in wait mode stay disabled in skillProjectils until ShootOrder shares them out among
 * nearby targets and starts them. Destroy hands every listed projectile back through
 * RecycleEffect.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 技能产生的抛射物，可代替-SkillFarAttack
/// 包括：1  创建时间 2 创建位置 3 是否制导飞弹 4 飞行方式 5 飞行速度 6 预设飞行特效 7 抛射物是否碰撞怪物 
/// </summary>
public class FarSkillAttack : MonoBehaviour {

    /// <summary>
    /// Transform that creation positions, tag lookups and the owner's right axis are measured from;
    /// set by both ExecuteProjectile overloads before any CreateProjectile call.
    /// </summary>
    Transform owner;

    /// <summary>
    /// Owner object passed to EffectControl when effects are registered and recycled; only the
    /// CGameObject overload assigns it, so the Transform overload keeps whatever an earlier call
    /// left here.
    /// </summary>
    CGameObject cObj;

    /// <summary>
    /// Skill data looked up from the projectile's skill id; its AtkDistance feeds target placement
    /// and the target search in ShootOrder, and each SkillProjectile gets a reference to it.
    /// </summary>
    SkillInfo skillInfo;

    /// <summary>
    /// Projectiles added by the load callback in creation order; ShootOrder splits this list by
    /// index among targets, and Destroy recycles and clears it.
    /// </summary>
    List<SkillProjectile> skillProjectils = new List<SkillProjectile>();

    /// <summary>
    /// Effect asset id for this cast, read by CreateProjectile both when loading the effect and
    /// when registering the loaded object.
    /// </summary>
    string projectileEffectId;

    /// <summary>
    /// Copied to each SkillProjectile's bMainPlayer when it is set up.
    /// </summary>
    bool bMyRole;

    /// <summary>
    /// EffectControl instance, fetched on the first CreateProjectile call and reused after that.
    /// </summary>
    EffectControl effectControl;
    /// <summary>
    /// Transform-based entry point; unlike the CGameObject overload it neither clears
    /// skillProjectils nor sets cObj, so projectiles from earlier casts stay listed for ShootOrder
    /// and Destroy.
    /// </summary>
    public virtual void ExecuteProjectile(SkillProjectileInfo ps, Transform ownerTrans, Transform targetTrans = null, bool bMainPlayer = false) {
        skillInfo = Instance.Get<SkillControl>().GetSkillInfo(ps.skillId);
        bMyRole = bMainPlayer;

        projectileEffectId = ps.effectId;

        owner = ownerTrans;

        Vector3 projectileForward = ownerTrans.forward;

        // Speed: every projectile heads to the same target, either the locked target's position or
        // a point maxFlightDistance along the facing, and a later one starts
        // projectileCreateDelayBetween seconds after the one before it.
        if (ps.projectileMoveMethod == ProjectileMoveMethod.Speed) {
            if (ps.lockProjectileUpDown)
                projectileForward.y = 0;
            projectileForward.Normalize();

            Vector3 targetLocation = Vector3.zero;
            // A quadratic Bezier path always aims straight ahead, even when a target is given,
            // because its curve is built from the midpoint of owner and target.
            if (targetTrans == null||ps.bezierT==BezierT.QuadraticBezier) {
                targetLocation = ownerTrans.position + projectileForward * (float)ps.maxFlightDistance;
            }
            else {
                targetLocation = targetTrans.position;
            }
            //起始时间
            float waitTime = ps.projectileCreateDelay;
            //多个弹药
			for(int i = 0; i < ps.maxEffects; i++) {
                //修改为等待发射状态下不启动SkillProjectile脚本
                CreateProjectile(i, waitTime, projectileForward, targetLocation, null, Vector3.zero, Vector3.Lerp(ownerTrans.position, targetLocation, 0.5f), (ps.projectileMoveMethod == ProjectileMoveMethod.WaitOrderShoot) ? true : false, Vector3.zero, ps);
                
                //多个弹药的时间
                waitTime += ps.projectileCreateDelayBetween;
			}
        }
        else if (ps.projectileMoveMethod == ProjectileMoveMethod.WaitOrderShoot) {
            // WaitOrderShoot fans the projectiles around the owner at radius 1.5 across
            // targetingAngle; e.g. angle 60 and 3 projectiles give betweenAngle 30 and wait spots
            // at -30, 0 and +30 degrees about the up axis.
            projectileForward.Normalize();
            Vector3 pos = ownerTrans.position;
            //计算等待发射的偏移值
            float betweenAngle = ps.targetingAngle / (ps.maxEffects - 1);
            float projectileAngle = ps.targetingAngle / 2;
            projectileAngle *= -1;
            float waitDelayRadius = 1.5f;
          
            //多个弹药
            for(int pi = 0; pi < ps.maxEffects; pi++) {
                Vector3 dd = Quaternion.AngleAxis(projectileAngle, Vector3.up) * projectileForward;
                Vector3 waitPos = pos + dd * waitDelayRadius;
                
                // Target and middle point are the same for all; ShootOrder replaces the target
                // later anyway.
                Vector3 targetLocation = pos + projectileForward * (float)ps.maxFlightDistance;
                Vector3 middlePoint = pos + projectileForward * (float)(ps.maxFlightDistance / 2);
                // Delay 0 and waitOrderShoot true: the projectile is created but stays disabled
                // until ShootOrder.
                CreateProjectile(pi, 0, projectileForward, targetLocation, null, Vector3.zero, middlePoint, true, waitPos, ps);
                
                projectileAngle += betweenAngle;
            }
            
        }
        else if (ps.projectileMoveMethod == ProjectileMoveMethod.AngledFromEach) {
            // AngledFromEach spreads targets evenly from -targetingAngle/2 to +targetingAngle/2,
            // or picks a random angle in that range for each one when moveMethod_b_opt is set.
            if (ps.lockProjectileUpDown)
                projectileForward.y = 0;
            projectileForward.Normalize();

            float betweenAngle = ps.targetingAngle / (ps.maxEffects - 1);
            float projectileAngle = ps.targetingAngle / 2;
            float fixedAngle = -projectileAngle;
            float newAngle = fixedAngle;

            float waitTime = ps.projectileCreateDelay;
            Vector3 npos = ownerTrans.position;
            // Offsets the spread origin along the owner's right, up and the flattened forward, so
            // the targets sit around the offset launch point instead of the owner's feet.
            npos += ownerTrans.right * ps.projectileCreateOffset.x;
            npos += ownerTrans.up * ps.projectileCreateOffset.y;
            npos += projectileForward * ps.projectileCreateOffset.z;


            for (int i = 0; i < ps.maxEffects; i++) {

                if (ps.moveMethod_b_opt) {
                    newAngle = Random.Range(fixedAngle, projectileAngle);
                }

                // Target lies maxFlightDistance from the offset origin, turned by newAngle about
                // the up axis; the projectile's own forward stays unrotated.
                Vector3 targetLocation = npos + Quaternion.AngleAxis(newAngle, Vector3.up) * projectileForward * (float)ps.maxFlightDistance;

                CreateProjectile(i, waitTime, projectileForward, targetLocation, null, ps.projectileCreateOffset, Vector3.zero, false, Vector3.zero, ps);
                waitTime += ps.projectileCreateDelayBetween;
                newAngle += betweenAngle;
            }
        }
        else if (ps.projectileMoveMethod == ProjectileMoveMethod.DirectToTarget) {

            CGameObject atkObj = null;
            // Asks SkillControl for the current attack object; null leaves the projectiles aiming
            // a fixed distance ahead.
            Instance.Get<SkillControl>().CheckAtkobj(skillInfo, ref atkObj);

            float waitTime = ps.projectileCreateDelay;
            // Percentage turned into a vertical offset; e.g. 50 puts the aim point 0.5 units above
            // the target's position.
            float hitHeight = ps.hitHeightPercentage / 100f;
            
            float betweenAngle = 0f;

            // With a single projectile the spacing stays 0, so no division by zero happens here.
            if (ps.maxEffects > 1)
                betweenAngle = ps.targetingAngle / (ps.maxEffects - 1);

            float projectileAngle = ps.targetingAngle / 2;
            float fixedAngle = -projectileAngle;
            float newAngle = fixedAngle;

            // When bRandomAngle is set, only the first angle is random; later ones still step by
            // betweenAngle from it.
            if (ps.bRandomAngle) {
                newAngle = Random.Range(fixedAngle, projectileAngle);
            }


            Vector3 npos = ownerTrans.position;

            // Half of this distance places the Bezier middle point, so the curve bends halfway to
            // the target, or halfway along maxFlightDistance when there is no target.
            float dis = 0f;
            if (atkObj != null) {
                dis = Vector3.Distance(npos, atkObj.Position);
            }
            else {
                dis = ps.maxFlightDistance;
            }

            for (int i = 0; i < ps.maxEffects; i++) {
                float verheight = 1.0f;

                // The integer overload of Random.Range(0, 1) returns 0, so the offset is vertical
                // only: (0, hitHeight, 0).
                Vector3 offset = new Vector3(Random.Range(0, 1), verheight * hitHeight, Random.Range(0, 1));

                Vector3 middlePoint = npos + Quaternion.AngleAxis(newAngle, Vector3.up) * projectileForward * (dis / 2);

                Vector3 targetPos = Vector3.zero;
                if (atkObj != null) {
                    targetPos = atkObj.Position + offset;
                }
                else {
                    // With no target, all projectiles fly AtkDistance straight ahead; only their
                    // middle points differ by angle.
                    targetPos = ownerTrans.position + projectileForward * skillInfo.AtkDistance;
                }

                CreateProjectile(i, waitTime, projectileForward, targetPos, null, offset, middlePoint, false, Vector3.zero, ps);

                newAngle += betweenAngle;


                waitTime += ps.projectileCreateDelayBetween;
            }
        }
        else if (ps.projectileMoveMethod == ProjectileMoveMethod.UpDown) {
            // UpDown drops each projectile from ps.height above the owner onto a random spot
            // within targetingRadius on x and z.
            float waitTime = ps.projectileCreateDelay;

            Vector3 waitPos = Vector3.zero;

            // Because forward is set to straight down, the AtkDistance step changes only y, which
            // the next lines overwrite, so the spots scatter around the owner's own x and z.
            projectileForward = Vector3.down;
            for (int i = 0; i < ps.maxEffects; i++) {
                waitPos = ownerTrans.position + projectileForward * skillInfo.AtkDistance;
                waitPos.x += Random.Range(-ps.targetingRadius, ps.targetingRadius);
                waitPos.y = ps.height + ownerTrans.position.y;
                waitPos.z += Random.Range(-ps.targetingRadius, ps.targetingRadius);
                Vector3 tempPos = waitPos;
                CreateProjectile(i, waitTime, projectileForward, tempPos, null, Vector3.zero, Vector3.zero, false, waitPos, ps);

                waitTime += ps.projectileCreateDelayBetween;
            }
        }
    }

    /// <summary>
    /// CGameObject-based entry point; it clears skillProjectils and records the owner object for
    /// effect registration before building projectiles the same way as the Transform overload.
    /// </summary>
    public virtual void ExecuteProjectile(SkillProjectileInfo ps, CGameObject owner, CGameObject targetObj = null, bool bMainPlayer = false) {
        skillInfo = Instance.Get<SkillControl>().GetSkillInfo(ps.skillId);
        bMyRole = bMainPlayer;
        skillProjectils.Clear();
        projectileEffectId = ps.effectId;


        cObj = owner;
        this.owner = owner.mVisualTrans;


        if (ps.projectileMoveMethod == ProjectileMoveMethod.Speed) {

            // Each branch reads the owner's Forward locally; the branches mirror the Transform
            // overload with owner.Position in place of the transform position.
            Vector3 projectileForward = owner.Forward;
            if (ps.lockProjectileUpDown)
                projectileForward.y = 0;
            projectileForward.Normalize();

            Vector3 targetLocation = Vector3.zero;
            // Target selection matches the Transform overload: straight ahead for no target or a
            // quadratic Bezier, otherwise the target object's position.
            if (targetObj == null || ps.bezierT == BezierT.QuadraticBezier) {
                targetLocation = owner.Position + projectileForward * (float)ps.maxFlightDistance;
            }
            else {
                targetLocation = targetObj.Position;
            }
            //起始时间
            float waitTime = ps.projectileCreateDelay;
            //多个弹药
            for (int i = 0; i < ps.maxEffects; i++) {
                //修改为等待发射状态下不启动SkillProjectile脚本
                CreateProjectile(i, waitTime, projectileForward, targetLocation, null, Vector3.zero, Vector3.Lerp(owner.Position, targetLocation, 0.5f), (ps.projectileMoveMethod == ProjectileMoveMethod.WaitOrderShoot) ? true : false, Vector3.zero, ps);
                //多个弹药的时间
                waitTime += ps.projectileCreateDelayBetween;
            }
        }
        else if (ps.projectileMoveMethod == ProjectileMoveMethod.WaitOrderShoot) {
            Vector3 projectileForward = owner.Forward;
            projectileForward.Normalize();
            Vector3 pos = owner.Position;
            //计算等待发射的偏移值
            float betweenAngle = ps.targetingAngle / (ps.maxEffects - 1);
            float projectileAngle = ps.targetingAngle / 2;
            projectileAngle *= -1;
            float waitDelayRadius = 1.5f;

            //多个弹药
            for (int i = 0; i < ps.maxEffects; i++) {
                Vector3 dd = Quaternion.AngleAxis(projectileAngle, Vector3.up) * projectileForward;
                Vector3 waitPos = pos + dd * waitDelayRadius;

                Vector3 targetLocation = pos + projectileForward * (float)ps.maxFlightDistance;
                Vector3 middlePoint = pos + projectileForward * (float)(ps.maxFlightDistance / 2);
                CreateProjectile(i, 0f, projectileForward, targetLocation, null, Vector3.zero, middlePoint, true, waitPos, ps);

                projectileAngle += betweenAngle;
            }

        }
        else if (ps.projectileMoveMethod == ProjectileMoveMethod.AngledFromEach) {
            Vector3 projectileForward = owner.Forward;
            if (ps.lockProjectileUpDown)
                projectileForward.y = 0;
            projectileForward.Normalize();

            float betweenAngle = ps.targetingAngle / (ps.maxEffects - 1);
            float projectileAngle = ps.targetingAngle / 2;
            float fixedAngle = -projectileAngle;
            float newAngle = fixedAngle;

            float waitTime = ps.projectileCreateDelay;
            Vector3 npos = owner.Position;
            // Launch origin offsets here use the visual transform's axes, with forward not
            // flattened, unlike the Transform overload.
            npos += owner.mVisualTrans.right * ps.projectileCreateOffset.x;
            npos += owner.mVisualTrans.up * ps.projectileCreateOffset.y;
            npos += owner.mVisualTrans.forward * ps.projectileCreateOffset.z;


            for (int i = 0; i < ps.maxEffects; i++) {
                if (ps.moveMethod_b_opt) {
                    newAngle = Random.Range(fixedAngle, projectileAngle);
                }

                Vector3 targetLocation = npos + Quaternion.AngleAxis(newAngle, Vector3.up) * projectileForward * (float)ps.maxFlightDistance;

                CreateProjectile(i, waitTime, projectileForward, targetLocation, null, ps.projectileCreateOffset, Vector3.zero, false, Vector3.zero, ps);
                waitTime += ps.projectileCreateDelayBetween;
                newAngle += betweenAngle;
            }
        }
        else if (ps.projectileMoveMethod == ProjectileMoveMethod.DirectToTarget) {

            CGameObject atkObj = null;
            // Attack object comes from SkillControl, not from targetObj, so the target passed in
            // is not used by this branch.
            Instance.Get<SkillControl>().CheckAtkobj(skillInfo, ref atkObj);

            float waitTime = ps.projectileCreateDelay;
            float hitHeight = ps.hitHeightPercentage / 100f;


            Vector3 projectileForward = owner.Forward;

            float betweenAngle = 0f;

            if (ps.maxEffects > 1)
                betweenAngle = ps.targetingAngle / (ps.maxEffects - 1);

            float projectileAngle = ps.targetingAngle / 2;
            float fixedAngle = -projectileAngle;
            float newAngle = fixedAngle;

            if (ps.bRandomAngle) {
                newAngle = Random.Range(fixedAngle, projectileAngle);
            }


            Vector3 npos = owner.Position;

            float dis = 0f;
            if (atkObj != null) {
                dis = Vector3.Distance(npos, atkObj.Position);
            }
            else {
                dis = ps.maxFlightDistance;
            }

            for (int i = 0; i < ps.maxEffects; i++) {
                float verheight = 1.0f;

                // Random.Range(0, 1) with int arguments is 0, so only the hit-height component is
                // non-zero.
                Vector3 offset = new Vector3(Random.Range(0, 1), verheight * hitHeight, Random.Range(0, 1));

                Vector3 middlePoint = npos + Quaternion.AngleAxis(newAngle, Vector3.up) * projectileForward * (dis / 2);

                Vector3 targetPos = Vector3.zero;
                if (atkObj != null) {
                    targetPos = atkObj.Position + offset;
                }
                else {
                    targetPos = owner.Position + projectileForward * skillInfo.AtkDistance;
                }

                // Facing comes from the visual transform, while middle points and the fallback
                // target use owner.Forward.
                CreateProjectile(i, waitTime, owner.mVisualTrans.forward, targetPos, null, offset, middlePoint, false, Vector3.zero, ps);

                newAngle += betweenAngle;


                waitTime += ps.projectileCreateDelayBetween;
            }
        }
        else if (ps.projectileMoveMethod == ProjectileMoveMethod.UpDown) {
            float waitTime = ps.projectileCreateDelay;

            Vector3 waitPos = Vector3.zero;

            Vector3 projectileForward = Vector3.down;
            for (int i = 0; i < ps.maxEffects; i++) {

                // Unlike the Transform overload, the drop area is centred AtkDistance ahead of the
                // owner along Forward before the random spread.
                waitPos = owner.Position + owner.Forward * skillInfo.AtkDistance;

                waitPos.x += Random.Range(-ps.targetingRadius, ps.targetingRadius);
                waitPos.y = ps.height + owner.Position.y;
                waitPos.z += Random.Range(-ps.targetingRadius, ps.targetingRadius);
                Vector3 tempPos = waitPos;

                CreateProjectile(i, waitTime, projectileForward, tempPos, null, Vector3.zero, Vector3.zero, false, waitPos, ps);

                waitTime += ps.projectileCreateDelayBetween;
            }
        }
    }

    /// <summary>
    /// Turns one projectile's plan into a live object: it fixes the start and target heights for
    /// the move method, builds Bezier points if needed, then loads the effect and sets up its
    /// SkillProjectile in the load callback.
    /// </summary>
    protected virtual void CreateProjectile(int i, float waitTime, Vector3 projectileForward, Vector3 targetLocation, Transform targetTr, Vector3 followOffset, Vector3 middlePoint, bool waitOrderShoot = false, Vector3 waitPos = default(Vector3), SkillProjectileInfo projectileInfo = null) {
        Transform dummy = null;
        if (!string.IsNullOrEmpty(projectileInfo.projectileCreateAtTagged)) {
            // A non-empty tag name makes the owner's tagged child the launch point; when found,
            // the x/y create offsets below are skipped.
            dummy = owner.FindTag(projectileInfo.projectileCreateAtTagged);
        }
        // Without a dummy the start is the owner position pushed projectileCreateOffset.z along
        // the projectile forward.
        Vector3 createPos = (dummy != null) ? dummy.position : owner.position + projectileForward * projectileInfo.projectileCreateOffset.z;


        //处理等待发射
        if (projectileInfo.projectileMoveMethod == ProjectileMoveMethod.WaitOrderShoot) {
            // The wait spot takes the start height, and the target is levelled to it so the shot
            // flies flat.
            waitPos.y = createPos.y;
            createPos = waitPos;

            // 保持高度一致
            targetLocation.y = createPos.y;
        }

        if (projectileInfo.projectileMoveMethod == ProjectileMoveMethod.UpDown) {
            // For UpDown the start is the raised drop spot, and the target height is reset to the
            // owner's y so the projectile falls to the owner's level.
            createPos = waitPos;
            
            //高度应该跟着人变化保持在地面上
            float tempH = owner.position.y;
            targetLocation.y = tempH;
        }

        //保持高度一致，统一用最后的高度
        if (projectileInfo.projectileMoveMethod == ProjectileMoveMethod.AngledFromEach || projectileInfo.projectileMoveMethod == ProjectileMoveMethod.Speed) {
            // Target is levelled to the start height taken before the y offset below is added.
            targetLocation.y = createPos.y;
        }

        //如果如果不需要两头一致就偏移一点

        if (dummy == null) {
            // Offsets apply only to a start not taken from a dummy: y raised by the create offset,
            // then moved along the owner's right by the x offset.
            createPos.y += projectileInfo.projectileCreateOffset.y;
            createPos += owner.right * projectileInfo.projectileCreateOffset.x;
        }

        //贝塞尔曲线的点
        Vector3 [] middlePoints = null;
        if (projectileInfo.bezierT == BezierT.QuadraticBezier) {

            // Fly-back path has 8 points: start, newPos1 twice, target twice, newPos2 twice,
            // start, running out along one side and back along the other.
            if (projectileInfo.bFlyBack) {
                //计算新角度
                Vector3 newPos1 = Vector3.zero;
                Vector3 newPos2 = Vector3.zero;
                middlePoints = new Vector3[8];
                // Side points sit maxFlightDistance/1.5 from the owner at ±half targetingAngle;
                // e.g. distance 12 and angle 60 give points 8 units out at +30 and -30 degrees.
                newPos1 = owner.position + Quaternion.AngleAxis(projectileInfo.targetingAngle / 2, Vector3.up) * projectileForward * (projectileInfo.maxFlightDistance / 1.5f);
                newPos2 = owner.position + Quaternion.AngleAxis(-projectileInfo.targetingAngle / 2, Vector3.up) * projectileForward * (projectileInfo.maxFlightDistance / 1.5f);
                middlePoints[0] = createPos;
                middlePoints[1] = newPos1;
                middlePoints[2] = newPos1;
                middlePoints[3] = targetLocation;
                middlePoints[4] = targetLocation;
                middlePoints[5] = newPos2;
                middlePoints[6] = newPos2;
                middlePoints[7] = createPos;

            }
            else {
                //计算中间点高度
                middlePoint.y = Random.Range(createPos.y, createPos.y + 2.5f);

                //贝塞尔轨迹点
                middlePoints = new Vector3[4];
                middlePoints[0] = createPos;
                middlePoints[1] = middlePoint;
                middlePoints[2] = middlePoint;
                middlePoints[3] = targetLocation;
            }

        }

        //1.Load Projectil
        if (effectControl == null) {
            // Fetched on first use, then reused for every later projectile.
            effectControl = Instance.Get<EffectControl>();
        }

        //加载抛射物    
        effectControl.LoadEffectAsset(projectileEffectId, delegate(object[] objs) {
            //2.Set Projectile start location
            GameObject go = (GameObject)objs[0];
            // Runs when the asset is ready; it uses the values captured above, so each projectile
            // keeps its own start, target and points.
            go.transform.position = createPos;
            go.transform.forward = projectileForward;
            SkillProjectile projectile = go.GetComponent<SkillProjectile>();
            if (projectile == null) {
                // Adds SkillProjectile when the loaded prefab has none, so every loaded effect can
                // fly.
                projectile = go.AddComponent<SkillProjectile>();
            }
            projectile.moveSpeed = projectileInfo.projectileMoveSpeed;

            projectile.targetLocation = targetLocation;
            projectile.targetTr = targetTr;
            projectile.followOffset = followOffset;
            projectile.destroyProjectileOnHit = projectileInfo.destroyProjectileOnHit;
            projectile.createAtDummy = dummy;
            projectile.skillRange = projectileInfo.skillRange;
            projectile.skill = skillInfo;
            // Gives the projectile a link back to this component, and the callback on 455 lets it
            // send itself back to be recycled with cObj.
            projectile.fsa = this;
            projectile.bezier = projectileInfo.bezierT;
            projectile.bMoveBack = projectileInfo.bFlyBack;
            projectile.bSecondaryHit = projectileInfo.bSecondaryHit;
            projectile.bMainPlayer = bMyRole;
            projectile.middlePoints = middlePoints;
            projectile.groundEffectId = projectileInfo.goundEffectId;
            projectile.RecycleEffect = RecycleEffect;
            //waitOrder=true,待发射，waitOrder=false，直接发射
            if (!waitOrderShoot) {
                // Direct shots start moving at once; wait-mode shots stay disabled until
                // ShootOrder enables them.
                projectile.Invoke("MakeActive", 0);
            } else {
                projectile.enabled = false;
            }

            // Listing happens inside the callback, so ShootOrder and Destroy only see projectiles
            // whose load has finished.
            skillProjectils.Add(projectile);

            // Registers the effect object under the owner and effect id with EffectControl.
            effectControl.AddEffectGo(cObj, projectileEffectId, go);

        }, true);
    }


    //待发射状态的抛射物的发射
    public void ShootOrder() {
        // Fires waiting projectiles by sharing them in list order among targets found within the
        // skill's AtkDistance; with no targets they all fly to their stored targets.
        int skillProjectilsNum = skillProjectils.Count;
        if (skillProjectilsNum <= 0)
            return;

        List<CGameObject> targets = SkillDetermination.GetProjectileLocalTargets(skillInfo.AtkDistance);
        float targetsCount = 0;
        int shootCount = 0; //发射数量

        if (targets != null && targets.Count > 0) {
            targetsCount = targets.Count;
            // Each target gets ceil(projectiles / targets); e.g. 5 projectiles and 2 targets give
            // 3 each, so target 0 takes indices 0-2 and target 1 takes the remaining 2.
            shootCount = Mathf.CeilToInt(skillProjectilsNum / targetsCount);
            if(shootCount == 0) {
                shootCount = 1;
            }
            
        }
        else {
            // A null or empty target list leaves targetsCount at 0, which sends control to the
            // fire-all branch below.
            LogSystem.LogWarning("Not Lock Targets:" + targets);
        }

        if (targetsCount > 0) {
            for(int i = 0; i < targetsCount; i++) {
                CGameObject target = targets[i];
                int currIndex = i * shootCount;
                List<SkillProjectile> shootProjectiles = null;

                // Full slice when it fits before the end, a shorter tail slice when only some are
                // left, and a stop once the index passes the list, so later targets may get none.
                if(currIndex + shootCount < skillProjectilsNum) {
                    shootProjectiles = skillProjectils.GetRange(currIndex, shootCount);
                }
                else if(currIndex < skillProjectilsNum) {
                    int borderCount = skillProjectilsNum - currIndex;
                    shootProjectiles = skillProjectils.GetRange(currIndex, borderCount);
                }
                else {
                    break;
                }
                
                for(int j = 0; j < shootProjectiles.Count; j++) {
                    // Each projectile aims at the target's visual transform and its current
                    // position, then is enabled and started.
                    shootProjectiles[j].targetTr = target.mVisualTrans;
                    shootProjectiles[j].targetLocation = target.mVisualTrans.position;
                    shootProjectiles[j].enabled = true;
                    shootProjectiles[j].Invoke("MakeActive", 0);
                }
            }
        }
        else if (skillProjectilsNum > 0) {

            for(int i = 0; i < skillProjectilsNum; i++) {
                // No targets: each projectile is enabled and started toward the target set when it
                // was created.
                skillProjectils[i].enabled = true;
                skillProjectils[i].Invoke("MakeActive", 0);
            }
            
        }
    }

    /// <summary>
    /// Recycles every listed projectile that still exists and empties the list, so a later
    /// ShootOrder finds nothing to fire.
    /// </summary>
    public void Destroy() {
        int skillProjectilsNum = skillProjectils.Count;
        for(int i = 0; i < skillProjectilsNum; i++) {
            if (skillProjectils[i] != null) {
                RecycleEffect(skillProjectils[i].gameObject);
            }
        }
        skillProjectils.Clear();
    }

    /// <summary>
    /// Passed to each SkillProjectile as its recycle callback; it destroys the effect through
    /// EffectControl using the stored owner object.
    /// </summary>
    void RecycleEffect(GameObject effect) {
        EffectControl.DestroyEffect(effect, cObj);
    }
}
