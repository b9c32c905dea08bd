/*
 * Badge for one daily zone, chosen by the scene mode passed to SetSecretItemInfo; it is on while
 * that mode is unlocked and still has remaining entries. Clone-scene record changes and new rows
 * both go to OnRecordValueChange. That method maps the record back to a scene mode and forces a
 * refresh only for this node's own mode.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Common;

namespace RedPoint
{
    public class DailyItemRedPointTipper : RPTTreeNode
    {
        private SceneMode scendMode;

        protected override void OnInit()
        {
            // Without a role, funcType is left unset.
            if (ObjectManager.mRole == null)
            {
                return;
            }
            funcType = CRoleObject.FuncType.Daily;
        }

        protected override void OnRelease()
        {
            // Resets the zone to Normal on release.
            scendMode = SceneMode.Normal;
        }

        protected override void SetListeners()
        {
            if (ObjectManager.mRole != null)
            {
                ObjectManager.mRole.cloneSceneRecordData.OnRecordValueChangeCallBackDelegate += OnRecordValueChange;
                ObjectManager.mRole.cloneSceneRecordData.OnRecordNewRowCallBackDelegate += OnRecordValueChange;
            }
        }
        protected override void UnsetListeners()
        {
            if (ObjectManager.mRole != null)
            {
                ObjectManager.mRole.cloneSceneRecordData.OnRecordValueChangeCallBackDelegate -= OnRecordValueChange;
                ObjectManager.mRole.cloneSceneRecordData.OnRecordNewRowCallBackDelegate -= OnRecordValueChange;
            }
        }

        protected override void OnEvaluate()
        {
            Dictionary<SceneMode, CloneSceneRecordItem> pairs = ObjectManager.mRole.cloneSceneRecordData.GetUnlockByType();
            // For example, an unlocked entry with lastTimes 2 turns the badge on. lastTimes 0, a
            // missing key or a null dictionary turns it off.
            if (pairs != null && pairs.ContainsKey(scendMode) && pairs[scendMode].lastTimes > 0)
                Update(true);
            else
                Update(false);
        }

        protected override void OnEffectByChild(int childIndex)
        {
            ForceRefresh();
        }

        public void SetSecretItemInfo(SceneMode scendMode)
        {
            // Clears the badge before switching zones so the previous zone's state does not linger
            // until the re-evaluation.
            ShowRed = false;
            this.scendMode = scendMode;
            ForceRefresh();
        }
        void OnRecordValueChange(CloneSceneRecordItem paramItem)
        {
            // Maps the record id to a secret item template, its SceneID to a scene client, and
            // that client's script to a scene mode. A missing template at either lookup ends
            // without a refresh.
            SecretItemTpl itemTpl = TemplateManager.GetTemplateData<SecretItemData>().GetTemplate(paramItem.id);
            if(itemTpl != null)
            {
                // SceneID is parsed with int.Parse, which throws if the text is not a whole
                // number.
                SceneClient sceneClient = TemplateManager.GetTemplateData<SceneClientData>().GetTemplate((int.Parse(itemTpl.SceneID)));
                if(sceneClient != null)
                {
                    SceneMode sceneType = GameSceneManager.GetSceneType(sceneClient.script);
                    if(scendMode == sceneType)
                        ForceRefresh();
                }
            }
        }
    }
}
