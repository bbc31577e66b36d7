/*
 * Serializable pairing of a name with an array of artifact integers.
 */
using System;

using UnityScript.Lang;

[Serializable]
public class ClanArtifact
{
	public string Name;

	public int[] Artifacts;

	public ClanArtifact()
	{
	}
}
