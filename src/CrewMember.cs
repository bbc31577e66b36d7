/*
 * Serializable crew member entry with name, skull and trophy counts, ID and artifacts.
 */
using System;

using UnityScript.Lang;

[Serializable]
public class CrewMember
{
	public string Name;

	public int Skulls;

	public int Trophies;

	public int ID;

	public int[] Artifacts;

	public CrewMember()
	{
	}
}
