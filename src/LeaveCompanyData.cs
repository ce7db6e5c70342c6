/*
 * Saved time after which the player can join a company.
 */
using System;

[Serializable]
public class LeaveCompanyData
{
    public DateTime timeWhenPlayerCanJoinCompany;
}
