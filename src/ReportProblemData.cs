/*
 * Holds the reported Problem entries in a list that starts empty.
 */
using System.Collections.Generic;
using UnityEngine;



public class ReportProblemData {
	public List<Problem> reportedProblems = new List <Problem>();

}
