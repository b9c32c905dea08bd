/*
 * Keeps a single weather prefab under this object in step with the image quality setting and the
 * scene's configured weather id. Awake registers the instance, checks that weather templates
 * exist, and applies the current quality. Start subscribes to quality changes, and OnDestroy
 * unsubscribes. At middle quality or lower, all weather children are destroyed; higher quality
 * loads the template's prefab asynchronously and parents it here.
 */
using UnityEngine;



public class WeatherControl : MonoBehaviour
{
    private Transform mTrans;

    /// <summary>
    /// The template currently shown or still loading; ClearWeather does nothing while this is null.
    /// </summary>
    private WeatherTpl mCurWeather;

    private void Awake()
    {
        Instance.Set<WeatherControl>(this);
        mTrans = transform;
        initData();
    }

    private void Start()
    {
        if( SystemSetting.imageQualityCallback != null )
        {
            SystemSetting.imageQualityCallback.AppendCalls( this.QualityChange );
        }
    }
    void initData()
    {
        bool bLoad = this.LoadConfig();
        if (!bLoad)
        {
            LogSystem.Log("[Debug]WeatherControl load failed!");
        }
        else
        {
            this.QualityChange();
        }
    }

    private bool LoadConfig()
    {
        WeatherTpl[] m_FoggyDesData = TemplateManager.GetTemplateData<WeatherData>().GetAll();
        // Only checks that at least one template exists; nothing is cached.
        return m_FoggyDesData.Length > 0;
    }

    public void ClearWeather()
    {
        if (mTrans == null)
        {
            return;
        }
        if (mCurWeather == null)
        {
            return;
        }

        // Destroys every child of this Transform, not only the weather prefab.
        foreach (Transform item in mTrans)
        {
            DestroyUtils.GameDestory(item.gameObject, false);
        }
        mCurWeather = null;
    }

    private void QualityChange(params object[] args)
    {
        if( SystemSetting.ImageQuality <= EnumImageQuality.middle )
        {
            this.ClearWeather();
        }
        else
        {
            if (GameScene.mainScene != null && GameScene.mainScene.terrainConfig != null)
            {
                this.SetWeather(GameScene.mainScene.terrainConfig.weather);
            }
        }
    }

    public void SetWeather(int id)
    {
        if( SystemSetting.ImageQuality <= EnumImageQuality.middle )
        {
            return;
        }
        // Id 0 is ignored and leaves any current weather in place.
        if (id == 0)
        {
            return;
        }

        WeatherTpl info = TemplateManager.GetTemplateData<WeatherData>().GetTemplate(id);
        if (info == null)
        {
            return;
        }

        // The same template is skipped, so repeated quality changes do not reload it.
        if (mCurWeather == info)
        {
            return;
        }

        if (mCurWeather != null)
        {
            this.ClearWeather();
        }

        // Set before the load finishes, so a later SetWeather or ClearWeather can cancel it by
        // changing or nulling this field.
        mCurWeather = info;

        ResourceManagerEx.LoadRes(info.Path, (args) =>
        {
            GameObject prefabObj = args[0] as GameObject;
            if (prefabObj != null)
            {
                GameObject gObj = CacheObjects.Instantiate(prefabObj, Vector3.zero, Quaternion.identity) as GameObject;
                if (gObj)
                {
                    // A load that returns after the weather changed or was cleared is destroyed
                    // instead of attached. For example, SetWeather(3) followed by SetWeather(5)
                    // before 3 loads leaves only the prefab for 5.
                    if (this.mCurWeather != null && info.Id == this.mCurWeather.Id)
                    {
                        gObj.transform.parent = mTrans;
                        gObj.transform.localPosition = info.Position;
                        gObj.transform.localRotation = Quaternion.Euler(info.Rotation);
                        gObj.transform.localScale = info.Scale;
                    }
                    else
                    {
                        DestroyUtils.GameDestory(gObj, false);
                    }

                }
            }
        }, LoadedWeight.Low, TYPERES.ETE_PREFAB);


    }


    void OnDestroy()
    {
        if (SystemSetting.imageQualityCallback != null)
        {
            SystemSetting.imageQualityCallback.RemoveCalls( this.QualityChange );
        }
        mTrans = null;
        mCurWeather = null;
    }
}
