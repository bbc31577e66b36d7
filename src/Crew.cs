/*
 * Serializable crew record holding identity, invite code, icon, tag, motto, skull and trophy
 * totals, admin and privacy flags, and members.
 */
using System;

using UnityScript.Lang;

[Serializable]
public class Crew
{
	public int ID;

	public string Name;

	public CrewMember[] Members;

	public string InviteCode;

	public int Icon;

	public string Tag;

	public string Motto;

	public int Skulls;

	public int Trophies;

	public string AdminName;

	public bool IsAdmin;

	public string FoundingDate;

	public bool IsPrivate;

	public int IndexYou;

	public int IndexAdmin;

	public Crew()
	{
	}
}
