using UnityEngine;

/// <summary>
/// Helpers over the blocks in Game.TargetDictionary: neighbours and their lighting.
/// </summary>
public static class Blocks
{

    /// <summary>
    /// The six neighbouring directions.
    /// </summary>
    public static Vector3[] dir = new Vector3[]
    {
        new Vector3(0, 1, 0), new Vector3(0, -1, 0), new Vector3(-1, 0, 0),
        new Vector3(1, 0, 0), new Vector3(0, 0, 1), new Vector3(0, 0, -1)
    };

    /// <summary>
    /// The block at a position, or null when that place is empty.
    /// </summary>
    public static Voxel GetVoxelAt(Vector3 Pos)
    {
        Voxel Vox;
        if (Game.TargetDictionary.TryGetValue(new VoxPos(Pos), out Vox))
        {
            return Vox;
        }
        return null;
    }

    public static void SetLighting(Vector3 Pos)
    {
        SetLighting(Pos, false);
    }

    /// <summary>
    /// Shades the corners of the block at Pos through its mesh colours: each corner loses light
    /// for each of the three blocks that touch it (along x, y and z). With AllExposed the block
    /// is lit as if nothing were around it, as when it falls away.
    /// </summary>
    public static void SetLighting(Vector3 Pos, bool AllExposed)
    {
        Voxel Vox = GetVoxelAt(Pos);
        if (Vox == null)
        {
            return;
        }
        Mesh TheMesh = Vox.Obj.GetComponent<MeshFilter>().mesh;
        Vector3[] Vertices = TheMesh.vertices;
        Color[] Colors = new Color[Vertices.Length];
        for (int i = 0; i < Vertices.Length; i++)
        {
            float Light = 1;
            if (!AllExposed)
            {
                Vector3 Corner = Vertices[i];
                if (GetVoxelAt(Pos + new Vector3((Corner.x > 0 ? 1 : -1), 0, 0)) != null)
                {
                    Light -= 0.2f;
                }
                if (GetVoxelAt(Pos + new Vector3(0, (Corner.y > 0 ? 1 : -1), 0)) != null)
                {
                    Light -= 0.2f;
                }
                if (GetVoxelAt(Pos + new Vector3(0, 0, (Corner.z > 0 ? 1 : -1))) != null)
                {
                    Light -= 0.2f;
                }
            }
            Colors[i] = new Color(Light, Light, Light, 1);
        }
        TheMesh.colors = Colors;
    }

}
