/*
 * Records when the voting panel appeared and which result dates were shown.
 */
using System;
using System.Collections.Generic;

public class TakingOverCompanyData
{
    public DateTime dateWhenVotingPanelWasShown;
    public List<DateTime> datesOfShownVotingResults = new List<DateTime>();
}
