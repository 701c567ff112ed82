using System.Collections.Generic;

// Clan war members: most wins first, then fewest losses, then most glory.
public class ClanWarComparer : IComparer<ClanMember>
{
    public int Compare(ClanMember m1, ClanMember m2)
    {
        if (m1.ClanWarWins != m2.ClanWarWins)
        {
            // Arguments are swapped to get descending order, so most wins come first.
            return m2.ClanWarWins.CompareTo(m1.ClanWarWins);
        }
        if (m1.ClanWarLooses != m2.ClanWarLooses)
        {
            return m1.ClanWarLooses.CompareTo(m2.ClanWarLooses);
        }
        return m2.Glory.CompareTo(m1.Glory);
    }
}

// Clans of the war table: by place (1 first, unplaced last), then most clan war rating, then most glory.
public class WarComparer : IComparer<ClanInfo>
{
    public int Compare(ClanInfo c1, ClanInfo c2)
    {
        // A place of 0 or below means unplaced; int.MaxValue sorts it after every real place.
        int p1 = c1.ClanWarPlace > 0 ? c1.ClanWarPlace : int.MaxValue;
        int p2 = c2.ClanWarPlace > 0 ? c2.ClanWarPlace : int.MaxValue;
        if (p1 != p2)
        {
            return p1.CompareTo(p2);
        }
        if (c1.ClanWarRating != c2.ClanWarRating)
        {
            return c2.ClanWarRating.CompareTo(c1.ClanWarRating);
        }
        return c2.Glory.CompareTo(c1.Glory);
    }
}

// Fight history: newest first.
public class FightComparer : IComparer<FightInfo>
{
    public int Compare(FightInfo f1, FightInfo f2)
    {
        if (f1.timestamp != f2.timestamp)
        {
            return f2.timestamp.CompareTo(f1.timestamp);
        }
        // Equal timestamps fall back to the higher ID first, which keeps the order the same
        // between sorts.
        return f2.ID.CompareTo(f1.ID);
    }
}
