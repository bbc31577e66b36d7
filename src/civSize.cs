using System;

using UnityScript.Lang;

[Serializable]
public class civSize
{
	public int min_pop;

	public int max_pop;

	public string name;

	public string id;

	public civSize(int m, int o, string n, string i)
	{
		min_pop = m;
		max_pop = o;
		name = n;
		id = i;
	}
}
