/*
 * Leaves fading, translucent ghost copies of a character's meshes behind it. Enable takes the mesh
 * arrays and visual transform from a CGameObject and turns the component on. Update then calls
 * Sample once when immediatelySample is set, or every interval seconds while autoSample is on.
 * Sample bakes each enabled skinned mesh into a new tinted transparent object and clones each
 * non-Effect mesh-filter object, and every ghost gets a FadeIn with lifeCycle. A static counter,
 * changed only by AddSampleNum and DelSampleNum, is checked against a cap that Init loads and
 * refreshes on image-quality changes.
 */
using UnityEngine;

public class ModelBlur : MonoBehaviour
{
    public Color color = new Color(1f, 1f, 1f, 0.25f);
    public float lifeCycle = 2.0f;
    public bool immediatelySample = false;

    public bool autoSample;
    public float interval;
    private float lastCombinedTime;

    private MeshFilter[] meshFilters;
    private SkinnedMeshRenderer[] skinnedMeshRenderers;
    private Shader shader;
    private bool bFollowRole;
    private float followDistance = 0.5f;
    private Transform followParent;
    private int sampleCount = 0;
    private static int sampleNum;
    private static int maxSampleNum = 0;
    // Use this for initialization
    void Awake()
    {
        if (shader == null)
        {
            shader = CookShaders.Find("Legacy Shaders/Transparent/Diffuse");
        }
    }
    float scaleVal = 1.0f;
    void OnEnable()
    {
        immediatelySample = false;
    }

    void OnDisable()
    {
        immediatelySample = false;
    }

    /// <summary>
    /// Must run before sampling, since with both arrays null Sample makes nothing. Resetting
    /// sampleCount restarts the follow offsets on the right side.
    /// </summary>
    public void Enable(CGameObject cObj, Color color, float time = 2.0f, bool bFollow = false, float followDistance = 0.5f, float scale = 1f)
    {
        this.meshFilters = cObj.meshFilters;
        this.skinnedMeshRenderers = cObj.skinnedMeshRenderers;
        this.enabled = true;
        this.color = color;
        this.lifeCycle = time;
        this.bFollowRole = bFollow;
        this.followDistance = followDistance;
        this.followParent = cObj.mVisualTrans;
        this.sampleCount = 0;
        // Zero scale is treated as 1 so ghosts never collapse to nothing.
        if (scale == 0)
        {
            scale = 1f;
        }
        scaleVal = scale;
    }

    public void Disable()
    {
        meshFilters = null;
        skinnedMeshRenderers = null;
        this.enabled = false;
    }

    public void Sample()
    {
        for (int i = 0; skinnedMeshRenderers != null && i < skinnedMeshRenderers.Length; i++)
        {
            if (skinnedMeshRenderers[i] == null || skinnedMeshRenderers[i].enabled == false)
                continue;

            Mesh mesh = new Mesh();
            skinnedMeshRenderers[i].BakeMesh(mesh);
            GameObject go = new GameObject();
            go.layer = GameLayer.Layer_Player;
            MeshFilter filter = go.AddComponent<MeshFilter>();
            filter.mesh = mesh;
            mesh.RecalculateBounds();//重新计算bounds，不然显示会出现问题
            mesh.UploadMeshData(true);
            MeshRenderer renderer = go.AddComponent<MeshRenderer>();
            renderer.material = skinnedMeshRenderers[i].material;
            renderer.material.shader = shader;
            renderer.material.SetColor("_Color", color);
            // With no texture the ghost is a flat silhouette in the tint color.
            renderer.material.mainTexture = null;
            renderer.receiveShadows = false;
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            Vector3 position = skinnedMeshRenderers[i].transform.position;
            Quaternion rotation = skinnedMeshRenderers[i].transform.rotation;
            if (bFollowRole)
            {
                // Offsets alternate sides and widen: with followDistance 0.5, samples 1, 2, 3 and
                // 4 shift 0.5 right, 0.5 left, 1.5 right and 1.5 left along followParent.right.
                this.sampleCount = this.sampleCount + 1;
                // Parenting makes the ghost move with the character, and InitFadeInObj sets world
                // position afterwards, so the computed offset still holds.
                go.transform.parent = followParent;
                if (this.sampleCount % 2 == 0)
                {
                    position += -(followParent.right * followDistance * (this.sampleCount - 1));
                }
                else
                {
                    position += followParent.right * followDistance * (this.sampleCount);
                }
            }
            go.transform.localScale = Vector3.one * scaleVal;
            InitFadeInObj(go, position, rotation, lifeCycle);
        }

        for (int i = 0; meshFilters != null && i < meshFilters.Length; i++)
        {
            if (meshFilters[i].gameObject.layer == LayerMask.NameToLayer("Effect"))
                continue;

            // Instantiate duplicates the whole object with its components and children, then the
            // copy is placed and faded like the baked ghosts.
            GameObject go = (GameObject)Object.Instantiate(meshFilters[i].gameObject);
            go.name = "blur";
            go.transform.localScale = Vector3.one * scaleVal;
            InitFadeInObj(go, meshFilters[i].transform.position, meshFilters[i].transform.rotation, lifeCycle);
        }
    }

    void Update()
    {
        // draw once
        if (immediatelySample)
        {
            if (!IsAboveMax())
            {
                Sample();
            }
            // Cleared even when the cap blocks sampling, so a refused request is dropped rather
            // than retried.
            immediatelySample = false;
        }
        // draw for a few frames
        if (autoSample && Time.time - lastCombinedTime > interval)
        {
            lastCombinedTime = Time.time;
            if (!IsAboveMax())
            {
                Sample();
            }
        }
    }

    private void InitFadeInObj(GameObject go, Vector3 position, Quaternion rotation, float lifeCycle)
    {
        go.transform.position = position;
        go.transform.rotation = rotation;
        FadeIn fadeIn = go.AddComponent<FadeIn>();
        fadeIn.lifeCycle = lifeCycle;
    }

    public static void Init()
    {
        SystemSetting.imageQualityCallback.AppendCalls(UpdateMaxNum);
        UpdateMaxNum();
        sampleNum = 0;
    }
    public static void Release()
    {
        SystemSetting.imageQualityCallback.RemoveCalls(UpdateMaxNum);
    }
    /// <summary>
    /// args are ignored, and the params form lets this be registered on imageQualityCallback.
    /// </summary>
    public static void UpdateMaxNum(params object[] args)
    {
        maxSampleNum = SystemSetting.modelBlurSampleMaxNum;
    }

    /// <summary>
    /// Equality still allows sampling: with a cap of 3, a count of 3 samples and a count of 4 does
    /// not.
    /// </summary>
    private bool IsAboveMax()
    {
        return maxSampleNum < sampleNum;
    }
    public static void AddSampleNum()
    {
        sampleNum++;
    }
    public static void DelSampleNum()
    {
        // Clamped at zero so extra decrements cannot drive the count negative and loosen the cap.
        sampleNum--;
        if (sampleNum < 0)
        {
            sampleNum = 0;
        }
    }
}
