using UnityEngine;

/// <summary>
/// One block of the dig: its object, its type (from its depth, Game.DepthToType) and its health,
/// 1 when whole and 0 when broken.
/// </summary>
public class Voxel
{
    public GameObject Obj;
    public int TypeIndex;
    public float Health = 1;
    public int X;
    public int Y;
    public int Z;

    public Voxel(GameObject TheObj)
    {
        Obj = TheObj;
        VoxPos Pos = new VoxPos(Obj.transform.position);
        X = Pos.X;
        Y = Pos.Y;
        Z = Pos.Z;
        TypeIndex = Game.DepthToType(Obj);
    }

    /// <summary>
    /// How the block's type is coloured (see Game.SetColors).
    /// </summary>
    public int ColoringType
    {
        get { return Game.TypeDictionary[TypeIndex].ColoringType; }
    }

    /// <summary>
    /// True when none of the six neighbouring blocks is of the same type: a lone crystal.
    /// </summary>
    public bool IsIsolated
    {
        get
        {
            foreach (Vector3 Direction in Blocks.dir)
            {
                Voxel Next = Blocks.GetVoxelAt(new Vector3(X, Y, Z) + Direction);
                if (Next != null && Next.TypeIndex == TypeIndex)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
