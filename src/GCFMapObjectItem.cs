/*
 * Places one object icon on the minimap by mapping world x and z through the map configuration's
 * offset, scale and rotation, and shows, hides and picks its icon by the dead flag. Open takes
 * config, coordinates, camp, dead flag, id and type, while Refresh takes new coordinates, camp and
 * dead flag. Both go through ObjectUpdate, which sets position first and survival second, so
 * SetSurvive has the final say over visibility. GCFMap reads Camp, X and Z when it raises alerts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
/// <summary>
/// GCFMapObjectItem. 地图上对象(旋转实现)
/// </summary>
public class GCFMapObjectItem : SubPanelLogic{
    private Button btn;
    /// <summary>
    /// 大图配置
    /// </summary>
    protected GVGMapConfigTpl config;
    private Image img;
    protected string objectID = string.Empty;
    protected GCFObjTypes type = GCFObjTypes.GVG_OBJ_TYPE_BASELAND;
    protected int camp = -1;
    protected int dead = -1;

    /// <summary>
    /// Start far outside normal values so the first real coordinates never count as unchanged.
    /// </summary>
    private float x = -999f;
    private float y = -999f;
    private Vector3 temp = Vector3.zero;
    protected Vector3 position = Vector3.zero;

    public int Camp {
        get { return camp; }
    }
    public float X {
        get { return position.x; }
    }
    public float Z {
        get { return position.z; }
    }
    protected override void OnInit() {
        base.OnInit();
        btn = this.gameObject.GetComponent<Button>();
        img = this.gameObject.GetComponent<Image>();
    }

    protected override void OnOpen(params object[] args) {
        base.OnOpen(args);
        if (args.Length != 7) {
            Hide();
        } else {
            config = args[0] as GVGMapConfigTpl;
            // Hidden until ObjectUpdate decides visibility from the dead flag.
            gameObject.SetActive(false);
            objectID = (string)args[5];
            type = (GCFObjTypes)args[6];
            ObjectUpdate((float)args[1], (float)args[2], (int)args[3], (int)args[4]);
            // Clicks are enabled only on the big map and only for BOSS, BASELAND, REVIVE and
            // TURRET types.
            if (config != null && config.bBig) {
                if (type == GCFObjTypes.GVG_OBJ_TYPE_BOSS || type == GCFObjTypes.GVG_OBJ_TYPE_BASELAND
                    || type == GCFObjTypes.GVG_OBJ_TYPE_REVIVE || type == GCFObjTypes.GVG_OBJ_TYPE_TURRET) {
                    btn.interactable = true;
                } else {
                    btn.interactable = false;
                }
            } else {
                btn.interactable = false;
            }
        }
    }

    protected override void OnRefresh(params object[] args) {
        base.OnRefresh(args);
        if (args.Length != 4) {
            LogSystem.Log("GCFMapObjectItem RefreshParams Error");
            Hide();
        }
        float x = (float)args[0];
        float y = (float)args[1];
        int nCamp = (int)args[2];
        int nDead = (int)args[3];
        ObjectUpdate(x, y, nCamp, nDead);

    }
    protected override void OnClose() {
        base.OnClose();
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GCFMapObjectItem, gameObject);
        //池子中对象全部释放
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_GCFMapObjectItem);
    }
    /// <summary>
    /// 地图上对象的坐标旋转处理
    /// </summary>
    public virtual void ObjectUpdate(float nx, float ny, int ncamp, int nDead) {
        SetPosition(nx, ny);
        camp = ncamp;
        SetSurvive(nDead);
    }

    private void SetPosition(float nx, float ny) {
        //相同位置返回
        if (MathUtils.FloatEquals(nx, x) && MathUtils.FloatEquals(ny, y)) {
            x = nx;
            y = ny;
            return;
        }
        x = nx;
        y = ny;
        // A known dead icon stays hidden after moving; dead is still -1 on a first open, which
        // counts as alive here.
        if (dead != 1) {
            gameObject.SetActive(true);
        } else {
            gameObject.SetActive(false);
        }
        if(config == null) {
            return;
        }
        // Example: x 10 with XOffest -4 and XScale 2 gives 12; with Angle 90 the rotation about y
        // turns (12, 0, 0) into (0, 0, -12).
        temp.x = x;
        temp.z = y;
        temp.x = (temp.x + config.XOffest) * config.XScale;
        temp.z = (temp.z + config.YOffest) * config.YScale;
        temp = Quaternion.Euler(0, config.Angle, 0) * temp;
        // The rotated ground-plane z is written to local y, so the map is drawn in the UI's x-y
        // plane.
        position.x = temp.x;
        position.y = temp.z;
        transform.localPosition = position;
    }
    /// <summary>
    /// 消失和出现 根据是死亡状态
    /// </summary>
    /// <param name="nDead">0 alive 1 dead</param>
    protected virtual void SetSurvive(int nDead) {
            // Acts only when the flag changes, so repeated updates with the same value do not
            // rebind the image.
            if (nDead != dead) {
                dead = nDead;
                if (dead == 1) {
                    gameObject.SetActive(false);
                    // Icon suffix is 3 for dead, 1 when UtilTools.Self matches this object id,
                    // otherwise 2, appended to GuildIconPath.
                    BindImage(img, string.Concat(ResourceDefine.GuildIconPath, 3));
                } else {
                    if (UtilTools.Self(objectID)) {
                        BindImage(img, string.Concat(ResourceDefine.GuildIconPath, 1));
                    }else {
                        BindImage(img, string.Concat(ResourceDefine.GuildIconPath, 2));
                    }
                    gameObject.SetActive(true);
                }
            }
        }
}
