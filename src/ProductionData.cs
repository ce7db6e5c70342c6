/*
 * Holds production state: stored cars, developed car ids (starting with 0) and development end
 * times keyed by car id.
 */
using System;
using System.Collections.Generic;

public class ProductionData
{
	public int currentlyManufacturedCarId;
	public List<CarInformation> cars = new List<CarInformation>();
	public List<int> developedCars = new List<int> {0};
	public Dictionary<int, DateTime> endOfDevelopment = new Dictionary<int, DateTime>();
	// Key's value is car's id
}
