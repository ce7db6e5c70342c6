using System;

/// <summary>
/// Company of tasks information.
/// </summary>
public class CompanyTasksData
{
    /// <summary>
    /// Time when player can take part in the company.
    /// </summary>
    public DateTime timeWhenPlayerCanTakePart;
}
