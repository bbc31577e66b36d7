/*
 * Serializable record of an artifact's ID, name, shiny flag and crew arrays.
 */
using System;

using UnityScript.Lang;

[Serializable]
public class Artifact
{
	public int ID;

	public string Name;

	public bool Shiny;

	public string[] CrewNames;

	public int[] CrewStatues;

	public Artifact()
	{
	}
}
