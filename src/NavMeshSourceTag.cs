/*
 * Keeps shared static lists of the MeshFilter and Terrain on every enabled tagged object, adding
 * them on enable and removing them on disable. Collect turns those lists into NavMesh build
 * sources placed in world space. Execution order -200 runs these callbacks ahead of scripts at the
 * default order, so the lists are filled before those scripts act in the same frame.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

[DefaultExecutionOrder(-200)]
public class NavMeshSourceTag : MonoBehaviour
{
    public static List<MeshFilter> m_Meshes = new List<MeshFilter>();
    public static List<Terrain> m_Terrains = new List<Terrain>();

    void OnEnable()
    {
        MeshFilter mf = GetComponent<MeshFilter>();
        if (mf != null)
        {
            m_Meshes.Add(mf);
        }

        Terrain t = GetComponent<Terrain>();
        if (t != null)
        {
            m_Terrains.Add(t);
        }
    }

    void OnDisable()
    {
        MeshFilter mf = GetComponent<MeshFilter>();
        if (mf != null)
        {
            m_Meshes.Remove(mf);
        }

        Terrain t = GetComponent<Terrain>();
        if (t != null)
        {
            m_Terrains.Remove(t);
        }
    }

    public static void Collect(ref List<NavMeshBuildSource> sources)
    {
        // Anything already in sources is discarded.
        sources.Clear();

        for (int i = 0; i < m_Meshes.Count; ++i)
        {
            var mf = m_Meshes[i];
            // Unity's null check also skips components destroyed while still listed.
            if (mf == null) continue;

            var m = mf.sharedMesh;
            if (m == null) continue;

            var s = new NavMeshBuildSource();
            s.shape = NavMeshBuildSourceShape.Mesh;
            s.sourceObject = m;
            s.transform = mf.transform.localToWorldMatrix;
            // Area 0 is the built-in Walkable area.
            s.area = 0;
            sources.Add(s);
        }

        for (int i = 0; i < m_Terrains.Count; ++i)
        {
            var t = m_Terrains[i];
            if (t == null) continue;

            var s = new NavMeshBuildSource();
            s.shape = NavMeshBuildSourceShape.Terrain;
            s.sourceObject = t.terrainData;
            // Only the terrain's position is used, with identity rotation and unit scale.
            s.transform = Matrix4x4.TRS(t.transform.position, Quaternion.identity, Vector3.one);
            s.area = 0;
            sources.Add(s);
        }
    }
}
