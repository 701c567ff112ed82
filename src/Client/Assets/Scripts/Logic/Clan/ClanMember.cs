/*
 * Plain data holders for clan and member records, plus the comparers ClanController uses to sort
 * them. Both comparers take their parameters in reverse order (m2, m1), so List.Sort places the
 * larger value first: clans by Glory and members by profile level.
 */
using System;
using UnityEngine;

public class ClanInfo
{
	public int ClanID = 0 ;
	public int Rank = 0;
	public int Country = 0;
	public int Level = 0;
	public string Name = String.Empty;
	public string Description = String.Empty;
	public int JoinType = 0;
	public int MinLevel = 0;
	public int MembersCount = 0;
	public int Glory = 0;
	public int Regions = 0;
	public int Experience = 0;
	public int Total = 0;

	public int ClanWarRegisterTime = 0;
	public int ClanWarPlace = 0;
	public int ClanWarRating = 0;
	public int ClanWarID = 0; //ID of last participated clan war

	public ClanInfo()
	{
		
	}

	/// <summary>
	/// Casts the stored int without checking that it matches a defined JoinType.
	/// </summary>
	public JoinType GetJoinType()
	{
		JoinType type = (JoinType)this.JoinType;
		return type;
	}

	
	public string GetClanName()
	{
		// Falls back to "Clan" plus the id, e.g. "Clan42", when the name is null or empty.
		if (Name != null && Name.Length > 0)
		{
			return Name;
		}
		return "Clan" + ClanID;
	}

	/// <summary>
	/// Leaves the four ClanWar fields untouched.
	/// </summary>
	public void Clear()
	{
		ClanID = 0;
		Rank = 0;
		Country = 0;
		Level = 0;
		Name = String.Empty;
		Description = String.Empty;
		JoinType = 0;
		MinLevel = 0;
		MembersCount = 0;
		Glory = 0;
		Regions = 0;
		Experience = 0;
		Total = 0;
	}
}

public class ClanComparer : System.Collections.Generic.IComparer<ClanInfo>
{
	public int Compare (ClanInfo m2, ClanInfo m1)
	{
		if(m1.Glory > m2.Glory)
		{	
			return 1;
		}
		else if(m1.Glory < m2.Glory)
		{
			return -1;
		}
		
		// Equal glory returns 0; List.Sort is not stable, so clans with equal glory may come out
		// in any order.
		return 0;
	}
}

public class ClanMember : Member
{
	public int LastWins = 0;
	public int JoinTime = 0;
	public int ClanID = 0;
	public int DynamicID = 0;
	public int Glory = 0;

	public int ClanRating = 0;
	public int ClanWarWins = 0;
	public int ClanWarLooses = 0;
	public ClanMember()
	{
	}
}
public class ClanMemberComparer : System.Collections.Generic.IComparer<ClanMember>
{
	public int Compare (ClanMember m2, ClanMember m1)
	{
		// Dereferences CurrentProfile on both members, so every loaded member needs a profile
		// before sorting.
		if(m1.CurrentProfile.Level > m2.CurrentProfile.Level)
		{	
			return 1;
		}
		else if(m1.CurrentProfile.Level < m2.CurrentProfile.Level)
		{
			return -1;
		}
		
		return 0;
	}
}
