/*
 * Bends groups of four vertices in a detail mesh around a disturbance by changing the z component
 * of their tangents, read as a wave scale. InitTurbulence splits the mesh into four-vertex groups
 * and records each group's world centre and starting wave values. AddTurbulence gives a new target
 * scale to every group within a horizontal radius. OnUpdate steps each group's animation and
 * writes the tangent array back to the mesh. turbulenceDirty links them: AddTurbulence sets it,
 * and OnUpdate clears it, then sets it again while any group is still animating.
 */
using UnityEngine;

class DetailPatchRender
{
    public GameObject ins;

    public Mesh mesh;

    public bool inited = false;

    public bool dirty = false;

    public int x;

    public int y;

    public DetailSub[] subs;

    /// <summary>
    /// Working copy of the mesh tangents. For vertices 1 and 2 of each group, z holds the wave
    /// scale and w the wave speed.
    /// </summary>
    public Vector4[] tangents;

    public bool supportTurbence = false;

    public bool turbulenceDirty = false;

    /// <summary>
    /// Leaves the patch with inited false and dirty true, and drops all per-group state along with
    /// the GameObject and mesh.
    /// </summary>
    public void Clear()
    {
        if (ins != null)
        {
            GameObject.DestroyImmediate(ins);
            ins = null;
        }
        if (mesh != null)
        {
            GameObject.DestroyImmediate(mesh);
            mesh = null;
        }
        subs = null;
        tangents = null;
        inited = false;
        dirty = true;
    }

    public void ClearTurbulence()
    {
        tangents = null;
        supportTurbence = false;
    }

    public void InitTurbulence()
    {
        // Each group is four consecutive vertices. A vertex count not divisible by four turns
        // turbulence off entirely.
        if (mesh == null || mesh.vertexCount % 4 != 0)
        {
            supportTurbence = false;
            return;
        }

        var verts = mesh.vertices;

        tangents = mesh.tangents;

        var count = verts.Length / 4;
        subs = new DetailSub[count];
        for (int i = 0; i < count; i++)
        {
            var sub = new DetailSub();
            // The centre is the midpoint of vertices 1 and 2. Only the instance position is added,
            // not its rotation or scale.
            sub.pos = ins.transform.position + (verts[i * 4 + 1] + verts[i * 4 + 2]) / 2;
            sub.waveSpeedInit = tangents[i * 4 + 1].w;
            sub.waveScaleInit = tangents[i * 4 + 1].z;
            sub.scaleInit = 1.0f;
            sub.scale = sub.scaleInit;
            sub.speed1 = 3.0f;
            sub.speed2 = 0.6f;
            sub.isTurbulence = false;

            subs[i] = sub;
        }

        mesh.MarkDynamic();

        supportTurbence = true;
    }

    /// <summary>
    /// Reads subs directly, so InitTurbulence must have succeeded first.
    /// </summary>
    public void AddTurbulence(Vector3 pos, float radius, float scale)
    {
        var rsqr = radius * radius;
        for (int i = 0; i < subs.Length; ++i)
        {
            var sub = subs[i];

            var d = pos - sub.pos;
            // A disturbance more than 5 units above a group is ignored; one any distance below
            // still counts, since only the horizontal distance is tested next.
            if (d.y > 5.0f)
            {
                continue;
            }
            d.y = 0.0f;

            var dsqr = d.sqrMagnitude;
            if (dsqr > rsqr)
            {
                continue;
            }

            var dist = Mathf.Sqrt(dsqr);

            // Falls from scale at the centre to 1 at the edge. With radius 4, scale 2 and dist 1:
            // t=0.75, s=1.75.
            var s = Mathf.Lerp(1.0f, scale, ( 1.0f - dist / radius));

            if (sub.AddTurbulence(s))
            {
                turbulenceDirty = true;
            }
        }
       
    }

    public void OnUpdate(float deltaTime)
    {
        if (mesh == null || !supportTurbence || subs == null)
        {
            return;
        }
        if (!turbulenceDirty)
        {
            return;
        }

        turbulenceDirty = false;

        // Set by any group that changed, so the tangent array is uploaded at most once per call.
        bool usemesh = false;
        for (int i = 0; i < subs.Length; ++i)
        {
            var sub = subs[i];

            if (sub.UpdateTurbulence(i, tangents, deltaTime, ref usemesh))
            {
                turbulenceDirty = true;
            }
        }
        if (usemesh)
        {
            mesh.tangents = tangents;
        }
    }



    public class DetailSub
    {
        public Vector3 pos;

        public float waveSpeedInit;

        public float waveScaleInit;

        public float scaleInit;


        public bool isTurbulence = false;

        public float startScale;

        public float targetScale;

        public float scale;

        public float speed1;

        public float speed2;

        public float timer;

        /// <summary>
        /// 0 means rising toward targetScale, 1 means holding, 2 means falling back to scaleInit.
        /// </summary>
        public int status;

        public bool AddTurbulence(float s)
        {
            bool ret = false;
            // A rising group accepts only a target at least as high as the current one. A holding
            // or falling group restarts its rise from its current scale.
            if (isTurbulence)
            {
                if (status == 0)
                {
                    if (s >= targetScale)
                    {
                        startScale = scale;
                        targetScale = s;
                        timer = 0.0f;
                    }
                }
                else if (status == 1 || status == 2)
                {
                    if (s >= scale)
                    {
                        startScale = scale;
                        targetScale = s;
                        status = 0;
                        timer = 0.0f;
                    }
                }
                ret = true;
            }
            else
            {
                if (scale != s)
                {
                    startScale = scaleInit;
                    targetScale = s;
                    timer = 0.0f;
                    status = 0;
                    isTurbulence = true;
                    ret = true;
                }
            }
            return ret;
        }


        public bool UpdateTurbulence(int i, Vector4[] tangents, float deltaTime, ref bool updateMesh)
        {
            var ret = false;
            if (isTurbulence)
            {
                if (status == 0)
                {
                    // At speed1 = 3, Lerp reaches the target after about a third of a second. Lerp
                    // clamps t, so timer >= 1 already ends this phase.
                    timer += deltaTime * speed1;
                    scale = Mathf.Lerp(startScale, targetScale, timer);
                    if (scale >= targetScale || timer >= 2.5f)
                    {
                        status = 1;
                        timer = 0.0f;
                    }
                    updateMesh = true;
                }
                else if (status == 1)
                {
                    // The hold lasts 0.5 seconds of unscaled time and writes nothing, but returns
                    // true so OnUpdate keeps running.
                    timer += deltaTime;
                    if (timer >= 0.5f)
                    {
                        startScale = targetScale;
                        targetScale = scaleInit;
                        status = 2;
                        timer = 0.0f;
                    }
                    ret = true;
                }
                else
                {
                    // At speed2 = 0.6, the return to scaleInit takes about 1.7 seconds.
                    timer += deltaTime * speed2;
                    scale = Mathf.Lerp(startScale, targetScale, timer);
                    updateMesh = true;
                    if (scale <= targetScale || timer >= 2.5f)
                    {
                        isTurbulence = false;
                    }
                }

                // updateMesh is shared through ref, so once an earlier group sets it, later
                // holding groups also rewrite their tangents.
                if (updateMesh)
                {
                    // Offsets the stored wave scale by the rise above scaleInit. With
                    // waveScaleInit 0.3 and scale 1.75, ws is 1.05. Once the animation ends, the
                    // original value is restored.
                    var ws = isTurbulence ? waveScaleInit + (scale - scaleInit) : waveScaleInit;
                    tangents[i * 4 + 1].z = ws;
                    tangents[i * 4 + 2].z = ws;
                    ret = true;
                }
            }
            return ret;
        }
    }
}
