/*
 * Serializable population band with minimum and maximum population, a name and an ID, all set by
 * the constructor.
 */
using System;

using UnityScript.Lang;

[Serializable]
public class civSize
{
	public int min_pop;

	public int max_pop;

	public string name;

	public string id;

	public civSize(int MinPop, int MaxPop, string TheName, string TheID)
	{
		min_pop = MinPop;
		max_pop = MaxPop;
		name = TheName;
		id = TheID;
	}
}
