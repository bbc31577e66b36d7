using UnityEngine;
using System;

/// <summary>
/// A block's place in the grid, as the key of Game.TargetDictionary. Blocks sit on whole
/// numbers, so the position is rounded and two keys of the same place are equal.
/// </summary>
public struct VoxPos : IEquatable<VoxPos>
{
    public int X;
    public int Y;
    public int Z;

    public VoxPos(float x, float y, float z)
    {
        X = (int)Math.Round(x, MidpointRounding.AwayFromZero);
        Y = (int)Math.Round(y, MidpointRounding.AwayFromZero);
        Z = (int)Math.Round(z, MidpointRounding.AwayFromZero);
    }

    public VoxPos(Vector3 Pos) : this(Pos.x, Pos.y, Pos.z)
    {
    }

    public bool Equals(VoxPos Other)
    {
        return X == Other.X && Y == Other.Y && Z == Other.Z;
    }

    public override bool Equals(object Other)
    {
        return Other is VoxPos && Equals((VoxPos)Other);
    }

    public override int GetHashCode()
    {
        return (X * 73856093) ^ (Y * 19349663) ^ (Z * 83492791);
    }
}
