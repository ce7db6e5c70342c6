/*
 * Serializable member record whose rank is a MemberRank name stored as a string; its methods
 * compare it with enum names to test rank, find its position and choose a display label.
 */
using System;

[Serializable]
public class Member
{
    public string nick;
    public ulong money;
    public int prestige;
    public long fans;
    public string rank;

    public bool IsRightHandMan()
    {
        return rank == MemberRank.ZastepcaPrezesa.ToString();
    }

    public bool IsPresident()
    {
        return rank == MemberRank.Prezes.ToString();
    }

    public int GetRankIndex()
    {
        var iter = 0;

        foreach(var memberRank in Enum.GetValues(typeof(MemberRank)) as MemberRank[])
        {
            if(memberRank.ToString() == rank)
            {
                return iter;
            }

            iter++;
        }

        // No match, including a null rank, returns the number of MemberRank values, one past the
        // last index.
        return iter;
    }

    public string GetRank()
    {
        if (rank == MemberRank.Prezes.ToString())
            return "Prezes";

        if (rank == MemberRank.ZastepcaPrezesa.ToString())
            return "Prawa ręka";

        return "Gracz";
    }
}
