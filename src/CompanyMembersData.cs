/*
 * Holds a public list of member strings that starts empty rather than null.
 */
using System.Collections.Generic;

public class CompanyMembersData
{
    public List<string> members = new List<string>();
}
