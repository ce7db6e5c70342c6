/*
 * Keeps five resource counts for offline production and checks, adds or removes them per car type,
 * using per-type costs from Car.CarTable. AddResources sets all five counts at once,
 * AddResourcesForCar adds one car's cost, and RemoveResourcesForCar subtracts it only after
 * HasEnoughResourcesForCar passes. Both the check and the removal read the singleton
 * OfflineIncome's HowManyTimesMaterialsWereSubtractedForLastSubassembly value and skip that many
 * leading resources.
 */
using UnityEngine;




using Assets.Scripts.Production_line.OfflineIncome;

namespace Production_line.OfflineIncome
{
	public class OfflineStorehouse
	{
		private int FirstResourceCount
		{
			get;
			set;
		}

		private int SecondResourceCount
		{
			get;
			set;
		}

		private int ThirdResourceCount
		{
			get;
			set;
		}

		private int FourthResourceCount
		{
			get;
			set;
		}

		private int FifthResourceCount
		{
			get;
			set;
		}

		/// <summary>
		/// Overwrites all five counts instead of adding to them.
		/// </summary>
		public void AddResources(int firstResourceCount, int secondResourceCount, int thirdResourceCount,
			int fourthResourceCount, int fifthResourceCount)
		{
			FirstResourceCount = firstResourceCount;
			SecondResourceCount = secondResourceCount;
			ThirdResourceCount = thirdResourceCount;
			FourthResourceCount = fourthResourceCount;
			FifthResourceCount = fifthResourceCount;
		}

		/// <summary>
		/// Indexes 0 to 3 map to the first four counts, and any other value, including negatives or
		/// numbers above 4, returns the fifth.
		/// </summary>
		public int GetResourceCount(int resourceNumber)
		{
			switch (resourceNumber)
			{
				case 0:
					return FirstResourceCount;
				case 1:
					return SecondResourceCount;
				case 2:
					return ThirdResourceCount;
				case 3:
					return FourthResourceCount;
				default:
					return FifthResourceCount;
			}
		}

		public bool HasEnoughResourcesForCar(CarType type)
		{
			var timesMaterialsSubtracted = Singleton<OfflineIncome>.Instance.HowManyTimesMaterialsWereSubtractedForLastSubassembly();
			var firstResourceNeed = GetResourceForCar(type, CarParams.FirstResource);
			var secondResourceNeed = GetResourceForCar(type, CarParams.SecondResource);
			var thirdResourceNeed = GetResourceForCar(type, CarParams.ThirdResource);
			var fourthResourceNeed = GetResourceForCar(type, CarParams.FourthResource);
			var fifthResourceNeed = GetResourceForCar(type, CarParams.FifthResource);
			// A resource passes if its count covers the need or if its index is below
			// timesMaterialsSubtracted. For example, with a value of 2 only the third, fourth and
			// fifth counts are compared. With 5 or more the method returns true without comparing
			// any count.
			return (FirstResourceCount >= firstResourceNeed || timesMaterialsSubtracted > 0) &&
			       (SecondResourceCount >= secondResourceNeed || timesMaterialsSubtracted > 1) &&
			       (ThirdResourceCount >= thirdResourceNeed || timesMaterialsSubtracted > 2) &&
			       (FourthResourceCount >= fourthResourceNeed || timesMaterialsSubtracted > 3) &&
			       (FifthResourceCount >= fifthResourceNeed || timesMaterialsSubtracted > 4);
		}

		public void AddResourcesForCar(CarType type)
		{
			FirstResourceCount += GetResourceForCar(type, CarParams.FirstResource);
			SecondResourceCount += GetResourceForCar(type, CarParams.SecondResource);
			ThirdResourceCount += GetResourceForCar(type, CarParams.ThirdResource);
			FourthResourceCount += GetResourceForCar(type, CarParams.FourthResource);
			FifthResourceCount += GetResourceForCar(type, CarParams.FifthResource);
		}

		public void RemoveResourcesForCar(CarType type)
		{
			var timesMaterialsSubtracted = Singleton<OfflineIncome>.Instance.HowManyTimesMaterialsWereSubtractedForLastSubassembly();
			// If any single resource fails the check, nothing is subtracted, so a partial shortage
			// leaves all five counts unchanged.
			if (!HasEnoughResourcesForCar(type))
				return;
			// These guards skip the same leading resources that the check skipped. With a value of
			// 2, only the third to fifth counts are reduced.
			if (timesMaterialsSubtracted < 1)
			{
				FirstResourceCount -= GetResourceForCar(type, CarParams.FirstResource);
			}

			if (timesMaterialsSubtracted < 2)
			{
				SecondResourceCount -= GetResourceForCar(type, CarParams.SecondResource);
			}

			if (timesMaterialsSubtracted < 3)
			{
				ThirdResourceCount -= GetResourceForCar(type, CarParams.ThirdResource);
			}

			if (timesMaterialsSubtracted < 4)
			{
				FourthResourceCount -= GetResourceForCar(type, CarParams.FourthResource);
			}

			if (timesMaterialsSubtracted < 5)
			{
				FifthResourceCount -= GetResourceForCar(type, CarParams.FifthResource);
			}
		}

		/// <summary>
		/// Takes the cost from the static Car.CarTable, indexed first by car type and then by
		/// parameter.
		/// </summary>
		private static int GetResourceForCar(CarType type, CarParams param)
		{
			return Car.CarTable[type][param];
		}
	}
}
