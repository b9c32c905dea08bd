/*
 * Shows floating damage, heal and miss texts above characters. AddHurtInfo takes a pooled
 * HurtInfo, fills it in and queues ShowHurtInfo on a WorkerMachine, which LateUpdate advances
 * every frame. ShowHurtInfo picks a prefab pool and a text-key prefix from the hit type and from
 * whether the target is the player role, a pet or something else. It then turns the number into
 * localized glyph strings, pops a prefab and tweens it from the head point. When the tween ends,
 * the prefab goes back to its pool and the HurtInfo back to the cache. OnInit creates the nine
 * pools and the machine, and OnClose tears them all down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using System.Text;

public class HurtTextPanel : PanelLogic
{
    /// <summary>
    /// Reusable work item. pookKey records which pool the shown prefab came from, so the prefab can
    /// be pushed back to that pool.
    /// </summary>
    public class HurtInfo
    {
        public string hurt;
        public MessageDefine.EHIT_TYPE damageType;
        public CGameObject go;
        public string pookKey;

        public HurtInfo()
        {
        }

        /// <summary>
        /// damageType is not reset here; AddHurtInfo overwrites it on every reuse.
        /// </summary>
        public void Clear()
        {
            hurt = string.Empty;
            go = null;
            pookKey = PoolManagerUtils.PoolKey.None;
        }
    }

    public AnimationCurve TextCurve;
    private Canvas canvas;
    private GameObject higherContent;
    private GameObject lowerContent;
    private StringBuilder sb = new StringBuilder();

    private WorkerMachine<HurtInfo> hurtMachine;
    /// <summary>
    /// Passed to WorkerMachine.Init, and updated from SystemSetting whenever the image quality
    /// changes.
    /// </summary>
    private int maxHurtNumPerFrame = 20;

    /// <summary>
    /// Bounded cache of spare HurtInfo objects. PullCache creates it lazily and OnClose drops it.
    /// </summary>
    private Queue<HurtInfo> cacheQue;

    public HurtTextPanel()
        : base("HurtTextPanel")
    {
    }

    public void AddHurtInfo(string hurt, MessageDefine.EHIT_TYPE damageType, CGameObject go)
    {
        HurtInfo info = PullCache();
        info.hurt = hurt;
        info.damageType = damageType;
        info.go = go;

        // Without a machine, either before OnInit or after OnClose, the info is not shown and is
        // not returned to the cache.
        if(null != hurtMachine)
        {
            hurtMachine.AddTask(info, ShowHurtInfo);
        }
    }

    public void ShowHurtInfo(params object[] args)
    {
        HurtInfo info = (HurtInfo)args[0];
        // Skips the entry when no canvas was found, or when its target or head point is gone by
        // the time the queued task runs.
        if (null != canvas && null != info && null != info.go && null != info.go.headpoint)
        {
            // Projects the head point into canvas space, then lifts it 50 units so the text starts
            // above the head.
            Vector3 startPos = PlayerHeadInfoItem.GetCGameObjPosOnCanvas(info.go.headpoint.transform, Camera.main, this.canvas, Vector3.zero);

            startPos.y += 50;

            // Defaults used for any hit type not handled below: the plain pool and the raw text.
            string pookKey = PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt;

            string hurtStringType = "PlayerHeadPanel_NORMAL_";

            switch (info.damageType)
            {
                case MessageDefine.EHIT_TYPE.PHY_HIT_TYPE_NORMAL:
                case MessageDefine.EHIT_TYPE.BUFF_HIT_DECHP:
                    {
                        // Normal and buff HP loss get a '-' prefix; the pool and key prefix then
                        // split between the player role, pets and everyone else.
                        info.hurt = UtilTools.StringBuilder('-', info.hurt);
                        if (info.go is CRoleObject)
                        {
                            pookKey = PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_Self;
                            hurtStringType = "PlayerHeadPanel_NORMAL_Self_";
                        }
                        else if (CNpcObject.bObjIsPet(info.go))
                        {
                            pookKey = PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_XiaShu;
                            hurtStringType = "PlayerHeadPanel_xiashu_";
                        }
                        else
                        {
                            pookKey = PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt;
                        }
                        info.hurt = TranslateHurtText(info.hurt, hurtStringType);
                        break;
                    }
                case MessageDefine.EHIT_TYPE.PHY_HIT_TYPE_VA:
                    {
                        if (info.go is CRoleObject)
                        {
                            pookKey = PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_VA_Self;
                            hurtStringType = "PlayerHeadPanel_VA_Self_";
                            // VA hits prepend the localized "T" string and a '-', except on pets,
                            // which get the pet style with only the bare number.
                            info.hurt = UtilTools.StringBuilder(TextManager.GetString("T"), '-', info.hurt);
                        }
                        else if (CNpcObject.bObjIsPet(info.go))
                        {
                            pookKey = PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_XiaShu;
                            hurtStringType = "PlayerHeadPanel_xiashu_";
                        }
                        else
                        {
                            pookKey = PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_VA;
                            hurtStringType = "PlayerHeadPanel_VA_";
                            info.hurt = UtilTools.StringBuilder(TextManager.GetString("T"), '-', info.hurt);
                        }
                        info.hurt = TranslateHurtText(info.hurt, hurtStringType);
                        break;
                    }

                case MessageDefine.EHIT_TYPE.PHY_HIT_TYPE_MISS:
                    {
                        // Miss, dodge and GAINT each show one localized word with no glyph
                        // translation; only the role-or-other split applies.
                        info.hurt = TextManager.GetString("PlayerHeadPanel_MISS");
                        pookKey = (info.go is CRoleObject) ? PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_Miss_Self : PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_Miss;
                        break;
                    }
                case MessageDefine.EHIT_TYPE.PHY_HIT_TYPE_DODGE:
                    {
                        info.hurt = TextManager.GetString("PlayerHeadPanel_DODGE");
                        pookKey = (info.go is CRoleObject) ? PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_Miss_Self : PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_Miss;
                        break;
                    }
                case MessageDefine.EHIT_TYPE.PHY_HIT_TYPE_ADDHP:
                    {
                        if (info.go is CRoleObject)
                        {
                            pookKey = PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_ADD_Self;
                            hurtStringType = "PlayerHeadPanel_ADD_";
                        }
                        else
                        {
                            pookKey = PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_ADD;
                            hurtStringType = "PlayerHeadPanel_ADD_";
                        }
                        // Heals get a '+' prefix and share one key prefix for the role and others;
                        // only the pool differs.
                        info.hurt = UtilTools.StringBuilder('+', info.hurt);
                        info.hurt = TranslateHurtText(info.hurt, hurtStringType);
                        break;
                    }
                case MessageDefine.EHIT_TYPE.PHY_HIT_TYPE_GAINT:
                    {
                        info.hurt = TextManager.GetString("PlayerHeadPanel_GAINT");
                        pookKey = (info.go is CRoleObject) ? PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_Miss_Self : PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_Miss;
                        break;
                    }
            }

            info.pookKey = pookKey;

            GameObject uitext = PoolManagerUtils.PopPrefab(pookKey);
            // VA texts are parented under HigherContent and all other texts under LowerContent.
            uitext.transform.AttachTo(info.damageType == MessageDefine.EHIT_TYPE.PHY_HIT_TYPE_VA ? higherContent.transform : lowerContent.transform);
            HurtInfoItem item = uitext.GetComponent<HurtInfoItem>();
            if(null == item)
            {
                item = uitext.AddComponent<HurtInfoItem>();
                item.Init();
            }
            item.Open(info.hurt, startPos);
            // A pooled item may still carry tweens from its previous use, so DOKill stops them
            // before the new ones start.
            item.trans.DOKill();

            // A curve with at least two keys drives the motion: the target is startPos shifted by
            // the curve offset and eased by positionCurve, with a parallel scale tween over the
            // same time.
            if (null != item.curve && item.curve.positionCurve.keys.Length > 1)
            {
                startPos.x += item.curve.OffSet.x;
                startPos.y += item.curve.OffSet.y;
                item.trans.DOAnchorPos(startPos, item.curve.time).SetEase(item.curve.positionCurve).OnComplete(delegate() {
                    item.Hide();
                    RecycleHurtInfo(info, uitext);
                });
                item.trans.DOScale(item.curve.scale, item.curve.time).SetEase(item.curve.scaleCurve);
            }
            else
            {
                // Without a usable curve, the item tweens toward the same startPos for one second,
                // which works as a display timer before recycling.
                item.trans.DOAnchorPos(startPos, 1).OnComplete(delegate() {
                    item.Hide();
                    RecycleHurtInfo(info, uitext);
                });
            }
        }
    }

    private void RecycleHurtInfo(HurtInfo info, GameObject obj)
    {
        if (info == null)
        {
            return;
        }

        // This must run before PushCache, because PushCache clears info and resets pookKey to
        // None.
        PoolManagerUtils.PushPrefab(info.pookKey, obj);

        PushCache(info);
    }

    public string TranslateHurtText(string s, string type)
    {
        // Each character becomes the text for the key type plus that character. For example, "+12"
        // with PlayerHeadPanel_ADD_ concatenates the strings for PlayerHeadPanel_ADD_+,
        // PlayerHeadPanel_ADD_1 and PlayerHeadPanel_ADD_2. sb is the panel's shared buffer and is
        // reset on each call.
        char[] ss = s.ToCharArray();
        sb.Length = 0;
        for (int i = 0; i < ss.Length; i++)
        {
            // Only for the plain normal prefix, the character '3' is written as a literal "="
            // instead of being looked up.
            if (type.Equals("PlayerHeadPanel_NORMAL_") && ss[i].Equals('3'))
            {
                sb.Append("=");
                continue;
            }
            sb.Append(TextManager.GetString(UtilTools.StringBuilder(type, ss[i])));
        }
        return sb.ToString();
    }

    protected override void OnInit()
    {
        higherContent = gameObject.FindChild("HigherContent");
        lowerContent = gameObject.FindChild("LowerContent");
        canvas = gameObject.GetComponent<Canvas>();
        GameObject hurtInfo = gameObject.FindChild("HurtText");
        // Each pool is built from a template child of the panel; OnClose destroys the same nine
        // keys.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt, hurtInfo);

        GameObject hurtInfoSelf = gameObject.FindChild("HurtText_Self");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_Self, hurtInfoSelf);

        GameObject hurtInfoSelf_xiashu = gameObject.FindChild("HurtText_xiashu");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_XiaShu, hurtInfoSelf_xiashu);

        GameObject hurtInfoVA = gameObject.FindChild("HurtText_VA");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_VA, hurtInfoVA);

        GameObject hurtInfoVASelf = gameObject.FindChild("HurtText_VA_Self");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_VA_Self, hurtInfoVASelf);

        GameObject hurtInfoADD = gameObject.FindChild("HurtText_ADD");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_ADD, hurtInfoADD);

        GameObject hurtInfoADDSelf = gameObject.FindChild("HurtText_ADD_Self");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_ADD_Self, hurtInfoADDSelf);

        GameObject hurtInfoMiss = gameObject.FindChild("HurtText_Miss");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_Miss, hurtInfoMiss);

        GameObject hurtInfoMissSelf = gameObject.FindChild("HurtText_Miss_Self");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_Miss_Self, hurtInfoMissSelf);

        SystemSetting.imageQualityCallback.AppendCalls(UpdateEffectQuality);
        // Reads the current setting before the machine is created, so Init receives it.
        UpdateEffectQuality(SystemSetting.ImageQuality);

        hurtMachine = new WorkerMachine<HurtInfo>();
        hurtMachine.Init(maxHurtNumPerFrame);
    }

    //根据画质设置同屏最大飘血数
    private void UpdateEffectQuality(params object[] args)
    {
        maxHurtNumPerFrame = SystemSetting.maxHurtNumPerFrame;
    }

    protected override void OnOpen(object[] showParams)
    {
        // The panel registers itself on the role only while the role has no mPlayerHeadPanel.
        if (ObjectManager.mRole != null && ObjectManager.mRole.mPlayerHeadPanel == null)
        {
            ObjectManager.mRole.mHurtTextPanel = this;
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);

        if (null != hurtMachine)
        {
            hurtMachine.Release();
        }

        hurtMachine = null;

        if(null != cacheQue)
        {
            cacheQue.Clear();
        }

        cacheQue = null;

        // Unsubscribes the quality callback added in OnInit so that a closed panel is no longer
        // called.
        SystemSetting.imageQualityCallback.RemoveCalls(UpdateEffectQuality);

        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_Self);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_XiaShu);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_VA);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_VA_Self);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_ADD);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_ADD_Self);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_Miss);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_HeadInfoHurt_Miss_Self);
    }

    private void LateUpdate()
    {
        if(null != hurtMachine)
        {
            hurtMachine.UpdateWork();
        }
    }

    private HurtInfo PullCache()
    {
        if(null == cacheQue)
        {
            cacheQue = new Queue<HurtInfo>();
        }

        if (cacheQue.Count == 0)
        {
            HurtInfo info = new HurtInfo();
            return info;
        }
        else
        {
            return cacheQue.Dequeue();
        }
    }

    private void PushCache(HurtInfo info)
    {
        if (null == cacheQue || null == info)
        {
            return;
        }

        info.Clear();

        // At most 20 spare infos are kept, and extra ones are left for the garbage collector.
        // After OnClose, cacheQue is null and nothing is cached.
        if (cacheQue.Count < 20)
        {
            cacheQue.Enqueue(info);
        }
    }
}
