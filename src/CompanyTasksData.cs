using System;

/// <summary>
/// The player's company tasks information.
/// </summary>
public class CompanyTasksData
{
    /// <summary>
    /// Time when player can take part in the company task.
    /// </summary>
    public DateTime timeWhenPlayerCanTakePart;
}
