/*
 * Saved workers state: employed and unemployed workers, the ints of workers already shown the
 * flash animation, and when new offers appear.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class HumanResourcesData
{
	public List<Worker> employedWorkers = new List<Worker>();
	public List<Worker> notEmployedWorkers = new List<Worker>();
	public List<int> workersForWhomFlashAnimationWasShown = new List<int>();
	public DateTime timeWhenNewWorkerOffersWillAppear;
}
