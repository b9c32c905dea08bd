/*
 * Alert marker on the minimap that appears at a given position and hides itself once it has gone a
 * set time without a refresh. show_timer holds the time of the last refresh and last_timer the
 * duration from Open, and GCFMap's timer polls CanHide to recycle expired markers.
 */
using UnityEngine;
/// <summary>
/// GCFMapPromptItem.  地图攻击报警对象
/// </summary>
public class GCFMapPromptItem : SubPanelLogic {
    private float show_timer;//进入timer
    private float last_timer;
    private Vector3 position = Vector3.zero;
    protected override void OnOpen(params object[] args) {
        base.OnOpen(args);
        if (args.Length != 3) {
            Hide();
        } else {
            last_timer = (float)args[0];
            gameObject.SetActive(false);
        }
    }
    protected override void OnRefresh(params object[] args) {
        base.OnRefresh(args);
        // Moves and shows the marker only when the last refresh is older than last_timer: with
        // last_timer 3 and a refresh at 10, one at 12 leaves it in place while one at 14 moves it;
        // show_timer starts at 0.
        if (Time.realtimeSinceStartup > show_timer + last_timer) {
            Vector3 temp = gameObject.transform.localScale;
            //显示位置刷新
            position.x = (float)args[0];
            position.y = (float)args[1];
            gameObject.transform.localPosition = position;
            gameObject.transform.localScale = temp;
            if (!gameObject.activeSelf) {
                gameObject.SetActive(true);
            }
        }
        show_timer = Time.realtimeSinceStartup;
    }
    protected override void OnClose() {
        base.OnClose();
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GCFMapPromptItem, gameObject);
    }

    public bool CanHide() {
        if(gameObject == null) {
            return true;
        }
        // Expired markers are deactivated here, so GCFMap only moves them between lists.
        if (Time.realtimeSinceStartup > show_timer + last_timer) {
            if (gameObject.activeSelf) {
                gameObject.SetActive(false);
            }
            return true;
        }
        return false;
    }
}
