using UnityEngine;

/// <summary>
/// A blur copy left by ModelBlur: it counts as one live sample, fades its colours' alpha to zero
/// over lifeCycle seconds and then destroys itself.
/// </summary>
public class FadeIn : MonoBehaviour
{
    public float lifeCycle = 2.0f;

    private float startTime;
    private Material[] materials;
    private Color[] colors;

    void Awake()
    {
        ModelBlur.AddSampleNum();
    }

    void Start()
    {
        startTime = Time.time;
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        materials = new Material[renderers.Length];
        colors = new Color[renderers.Length];
        for (int i = 0; i < renderers.Length; i++)
        {
            materials[i] = renderers[i].material;
            colors[i] = materials[i] != null ? materials[i].GetColor("_Color") : Color.white;
        }
    }

    void Update()
    {
        float t = lifeCycle > 0f ? (Time.time - startTime) / lifeCycle : 1f;
        if (t >= 1f)
        {
            Destroy(gameObject);
            return;
        }
        for (int i = 0; i < materials.Length; i++)
        {
            if (materials[i] == null)
                continue;
            Color c = colors[i];
            c.a *= 1f - t;
            materials[i].SetColor("_Color", c);
        }
    }

    void OnDestroy()
    {
        ModelBlur.DelSampleNum();
    }
}
