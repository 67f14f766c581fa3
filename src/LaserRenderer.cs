/*
 * Builds a six-vertex mesh for a laser beam, split along its length at the fill fraction. Its
 * properties rewrite the transform, vertices, UVs or vertex colors. Length and width are the
 * transform's y and x scale, and the tiling is recomputed from length, so the texture repeats at a
 * fixed rate per unit. The top two vertices get zero alpha, so the section above the fill point
 * fades out. In edit mode it writes to the shared mesh; in play mode it writes to a per-object
 * instance.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LaserRenderer : MonoBehaviour
{
    [SerializeField]
    private Color color = Color.white;
    [SerializeField][Range(0, 1)]
    private float fill = 1;

    [SerializeField]
    private int orderInLayer;

    private float offset;

    public float Length
    {
        get
        {
            return Transform.localScale.y;
        }
        set
        {
            Transform.localScale = new Vector3(Transform.localScale.x, value, Transform.localScale.z);
            UpdateTiling();
        }
    }

    public float Width
    {
        get
        {
            return Transform.localScale.x;
        }
        set
        {
            Transform.localScale = new Vector3(value, Transform.localScale.y, Transform.localScale.z);
            UpdateTiling();
        }
    }

    public float Offset
    {
        get
        {
            return Transform.localPosition.y;
        }
        set
        {
            Transform.localPosition = new Vector3(Transform.localPosition.x, value, Transform.localPosition.z);
        }
    }

    public Color Color
    {
        get
        {
            return color;
        }
        set
        {
            color = value;
            UpdateColor();
        }
    }

    public float Fill
    {
        get
        {
            return fill;
        }
        set
        {
            fill = value;
            UpdateMesh();
            UpdateTiling();
        }
    }

    private void OnEnable()
    {
        GetComponent<MeshRenderer>().enabled = true;
    }

    private void OnDisable()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }

    #region Private methods

    private void Awake()
    {
        GetComponent<MeshRenderer>().sortingOrder = orderInLayer;
        // Each beam gets a random texture u offset in [0, 1].
        offset = Random.Range(0f, 1f);
        // InitializeMesh must run first, because it creates and assigns the mesh that the Update
        // methods write through Mesh.
        InitializeMesh();
        UpdateMesh();
        UpdateTiling();
        UpdateColor();
    }

    private void InitializeMesh()
    {
        Mesh mesh = new Mesh();
        // Four triangles form two quads: vertices 0–3 cover the filled lower part and vertices 2–5
        // the upper part.
        int[] triangles = new int[6 * 2];
        triangles[0] = 0;
        triangles[1] = 2;
        triangles[2] = 1;
        triangles[3] = 1;
        triangles[4] = 2;
        triangles[5] = 3;
        triangles[6] = 2;
        triangles[7] = 4;
        triangles[8] = 3;
        triangles[9] = 3;
        triangles[10] = 4;
        triangles[11] = 5;
        // In uv2, x marks the left (0) or right (1) edge and y the position along the beam.
        uvs2[0] = new Vector2(0, 0);
        uvs2[1] = new Vector2(1, 0);
        // uv2.y marks the fill split at vertices 2 and 3; UpdateMesh sets it from Fill.
        uvs2[4] = new Vector2(0, 1);
        uvs2[5] = new Vector2(1, 1);
        // The vertices array is still all zero at this point; UpdateMesh writes the real positions
        // right afterwards.
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv2 = uvs2;
        // Assigned as the shared mesh. In play mode, Mesh reads MeshFilter.mesh, which gives this
        // object its own copy.
        MeshFilter.sharedMesh = mesh;
    }

    private void UpdateMesh()
    {
        // Unit geometry runs from y 0 to 1 and x -0.5 to 0.5, and the transform scale supplies the
        // real size. Example: with fill 0.3 the middle pair sits at y 0.3.
        vertices[0] = new Vector2(-0.5f, 0);
        vertices[1] = new Vector2(0.5f, 0);
        vertices[2] = new Vector2(-0.5f, fill);
        vertices[3] = new Vector2(0.5f, fill);
        vertices[4] = new Vector2(-0.5f, 1);
        vertices[5] = new Vector2(0.5f, 1);
        uvs2[2] = new Vector2(0, fill);
        uvs2[3] = new Vector2(1, fill);
        Mesh.vertices = vertices;
        Mesh.uv2 = uvs2;
    }

    private void UpdateTiling()
    {
        uvs[0] = new Vector2(offset, 0);
        uvs[1] = new Vector2(offset, 0);
        // V increases by 0.35 per unit of length. Example: length 4 and fill 0.5 give V 0.7 at the
        // fill vertices and 1.4 at the top. Width does not enter this calculation.
        uvs[2] = new Vector2(offset, Transform.localScale.y * 0.35f * fill);
        uvs[3] = new Vector2(offset, Transform.localScale.y * 0.35f * fill);
        uvs[4] = new Vector2(offset, Transform.localScale.y * 0.35f);
        uvs[5] = new Vector2(offset, Transform.localScale.y * 0.35f);
        Mesh.uv = uvs;
    }

    private void UpdateColor()
    {
        // All six vertices get the color, then the top two are made fully transparent.
        colors[0] = colors[1] = colors[2] = colors[3] = colors[4] = colors[5] = color;
        colors[4].a = 0;
        colors[5].a = 0;
        Mesh.colors = colors;
    }

    private Mesh Mesh
    {
        get
        {
            // Play mode edits this object's mesh instance; edit mode edits the shared mesh
            // directly.
            if (Application.isPlaying)
            {
                return MeshFilter.mesh;
            }
            return MeshFilter.sharedMesh;
        }
    }

    private MeshFilter MeshFilter
    {
        get
        {
            return GetComponent<MeshFilter>();
        }
    }

    /// <summary>
    /// Buffers reused for every update: rewritten in place, then assigned to the mesh again.
    /// </summary>
    private readonly Vector3[] vertices = new Vector3[6];
    private readonly Vector2[] uvs = new Vector2[6];
    private readonly Vector2[] uvs2 = new Vector2[6];
    private readonly Color[] colors = new Color[6];

    /// <summary>
    /// Cached on first use by Transform.
    /// </summary>
    private Transform mTransform;
    private Transform Transform
    {
        get
        {
            if (mTransform == null)
            {
                mTransform = transform;
            }
            return mTransform;
        }
    }

    #endregion
}
