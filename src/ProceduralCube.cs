using UnityEngine;

/// <summary>
/// A box from the object's origin to (fSizeX, fSizeY, fSizeZ), with each face's texture tiled
/// fTileU by fTileV times. Rebuild makes the mesh and fits the BoxCollider to it.
/// </summary>
public class ProceduralCube : MonoBehaviour
{
    public float fSizeX = 1.0f;
    public float fSizeY = 1.0f;
    public float fSizeZ = 1.0f;
    public float fTileU = 1.0f;
    public float fTileV = 1.0f;

    public void Rebuild()
    {
        Vector3 x = new Vector3(fSizeX, 0, 0);
        Vector3 y = new Vector3(0, fSizeY, 0);
        Vector3 z = new Vector3(0, 0, fSizeZ);

        Vector3[] vertices = new Vector3[24];
        Vector2[] uv = new Vector2[24];
        int[] triangles = new int[36];

        // Each face: a corner, then the right and up directions as seen from outside the box.
        AddFace(0, Vector3.zero, x, y, vertices, uv, triangles);   // -Z
        AddFace(1, x + z, -x, y, vertices, uv, triangles);         // +Z
        AddFace(2, z, -z, y, vertices, uv, triangles);             // -X
        AddFace(3, x, z, y, vertices, uv, triangles);              // +X
        AddFace(4, y, x, z, vertices, uv, triangles);              // +Y
        AddFace(5, z, x, -z, vertices, uv, triangles);             // -Y

        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
        GetComponent<MeshFilter>().mesh = mesh;

        BoxCollider box = GetComponent<BoxCollider>();
        box.size = x + y + z;
        box.center = box.size / 2.0f;
    }

    private void AddFace(int face, Vector3 corner, Vector3 right, Vector3 up, Vector3[] vertices, Vector2[] uv, int[] triangles)
    {
        int v = face * 4;
        vertices[v] = corner;
        vertices[v + 1] = corner + right;
        vertices[v + 2] = corner + right + up;
        vertices[v + 3] = corner + up;

        uv[v] = new Vector2(0, 0);
        uv[v + 1] = new Vector2(fTileU, 0);
        uv[v + 2] = new Vector2(fTileU, fTileV);
        uv[v + 3] = new Vector2(0, fTileV);

        // Unity's front faces wind clockwise as seen by the viewer.
        int t = face * 6;
        triangles[t] = v;
        triangles[t + 1] = v + 2;
        triangles[t + 2] = v + 1;
        triangles[t + 3] = v;
        triangles[t + 4] = v + 3;
        triangles[t + 5] = v + 2;
    }
}
