/*
 * Holds the rain-splash settings that child box objects read (area size and height) and hands
 * those boxes meshes from a pre-generated pool in turn. CreateMesh can also build such a mesh: a
 * set of small square quads scattered at random over an areaSize by areaSize square at height
 * zero, each quad carrying its own random uv2 pair.
 */
using UnityEngine;

public class EffectRainsplashManager : MonoBehaviour
{
    public Mesh[] preGennedMeshes;
    /// <summary>
    /// Counter into preGennedMeshes, advanced on each GetPreGennedMesh call.
    /// </summary>
    int preGennedIndex;

    public bool generateNewAssetsOnStart = false;

    public int numberOfParticles = 700;
    public float areaSize = 40.0f;
    public float areaHeight = 15.0f;
    public float fallingSpeed = 23.0f;
    public float flakeWidth = 0.4f;
    public float flakeHeight = 0.4f;
    public float flakeRandom = 0.1f;

    public void Start()
    {

    }

    public Mesh GetPreGennedMesh()
    {
        // Round robin: with 3 meshes, calls get index 0, 1, 2, 0, and so on. An empty array makes
        // the modulo divide by zero and throw.
        return preGennedMeshes[preGennedIndex++ % preGennedMeshes.Length];
    }

    Mesh CreateMesh()
    {
        Mesh mesh = new Mesh();

        // Both weights are positive, so flakeSide is a random direction between the manager's
        // right and forward axes.
        Vector3 flakeSide = transform.right * Random.Range(0.1f, 2) + transform.forward * Random.Range(0.1f, 2);
        flakeSide = Vector3.Normalize(flakeSide);
        // Crossing a horizontal flakeSide with world up gives a second horizontal axis, so each
        // quad lies flat when the manager's right and forward axes are horizontal.
        Vector3 flakeUp = Vector3.Cross(flakeSide, Vector3.up);
        flakeUp = Vector3.Normalize(flakeUp);

        // Each particle adds 4 vertices and 6 indices; with the default 16-bit index format n must
        // stay at or below 16383.
        int n = numberOfParticles;

        // Vertex Attributes
        Vector3[] vertices = new Vector3[4 * n];
        Vector2[] uvs = new Vector2[4 * n];
        Vector2[] uv2s = new Vector2[4 * n];
        Vector3[] normals = new Vector3[4 * n];
        int[] triangles = new int[6 * n];

        for (int i = 0; i < n; i++)
        {
            int i4 = i * 4, i6 = i * 6;
            Vector3 center;

            // Position
            center.x = areaSize * (Random.value - 0.5f);
            center.y = 0;
            center.z = areaSize * (Random.value - 0.5f);

            // Dimension
            float a = Random.value;
            // With flakeWidth 0.4, flakeRandom 0.1 and a = 0.5, width is 0.45, and the quad spans
            // 0.9 along each axis.
            float width = flakeWidth + a * flakeRandom;
            float height = width;

            vertices[i4] = (center - flakeSide * width);
            vertices[i4 + 1] = (center + flakeSide * width);
            vertices[i4 + 2] = (center + flakeSide * width) + flakeUp * 2 * height;
            vertices[i4 + 3] = (center - flakeSide * width) + flakeUp * 2 * height;

            // Normals face the main camera as it is at build time, so a camera tagged MainCamera
            // must exist.
            normals[i4] = -Camera.main.transform.forward;
            normals[i4 + 1] = -Camera.main.transform.forward;
            normals[i4 + 2] = -Camera.main.transform.forward;
            normals[i4 + 3] = -Camera.main.transform.forward;

            uvs[i4] = new Vector2(0f, 0f);
            uvs[i4 + 1] = new Vector2(1f, 0f);
            uvs[i4 + 2] = new Vector2(1f, 1f);
            uvs[i4 + 3] = new Vector2(0f, 1f);

            // uv2 = (rand(a), rand(b)) for each particle.
            Vector2 randUV2 = new Vector2(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f));
            uv2s[i4] = new Vector2(randUV2.x, randUV2.y);
            uv2s[i4 + 1] = new Vector2(randUV2.x, randUV2.y);
            uv2s[i4 + 2] = new Vector2(randUV2.x, randUV2.y);
            uv2s[i4 + 3] = new Vector2(randUV2.x, randUV2.y);

            // Two triangles, (0,1,2) and (0,2,3), cover the quad's corners.
            triangles[i6] = i4;
            triangles[i6 + 1] = i4 + 1;
            triangles[i6 + 2] = i4 + 2;
            triangles[i6 + 3] = i4;
            triangles[i6 + 4] = i4 + 2;
            triangles[i6 + 5] = i4 + 3;
        }
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.normals = normals;
        mesh.uv = uvs;
        mesh.uv2 = uv2s;
        mesh.RecalculateBounds();
        return mesh;
    }
}
