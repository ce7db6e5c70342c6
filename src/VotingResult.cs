/*
 * Plain data shapes for voting results, with snake_case fields for JSON, plus a paged container
 * with offset, limit and total count.
 */
using System.Collections.Generic;
using UnityEngine;

using Newtonsoft.Json;

public class VotingResult
{
    public string first_place;
    public string second_place;
    public string third_place;
    public string date;
    public string started_at;
}

public class VotingResultsContainer
{
    public List<VotingResult> voting_results;
    public int offset;
    public int limit;
    public int total_voting_results;
}
