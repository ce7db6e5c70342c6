/*
 * Serializable state of one worker: identity, perk, wages, energy, characteristics, and nested
 * records for dates, training, the shift perk and the current stand. The methods derive
 * characteristic limits, the wages actually paid, and work time from this state.
 */
using System;

[Serializable]
public class Worker
{
	public int id;
	public string name;
	public Perks perk;
	public int wages;
	public int availableTraining;
	public float energy = 1f;
	public bool trains;
	public bool hiredByPayingCrystals;
	public Characteristics characteristics = new Characteristics();
	public Dates dates = new Dates();
	public PerkSpeedAtOneShift perkSpeedAtOneShift = new PerkSpeedAtOneShift();
	public TrainingInformation trainingInformation = new TrainingInformation();
	public WorkInformation workInformation = new WorkInformation();

	public bool IsMaintenancePerson()
	{
		return workInformation.standName == "Konserwator";
	}

	// The perk is the worker's strong side: its characteristic can grow higher, an outstanding worker's all of them.
	public void SetMaxCharacteristics()
	{
		characteristics.maxAccuracy = MaxCharacteristic(Perks.Accuracy);
		characteristics.maxSpeed = MaxCharacteristic(Perks.Speed);
		characteristics.maxStrength = MaxCharacteristic(Perks.Strength);
	}

	private int MaxCharacteristic(Perks strongSide)
	{
		// Example: an Outstanding worker gets 20 for all three; a Strength worker gets 15 strength
		// and 10 accuracy and speed.
		return perk == Perks.Outstanding ? 20 : perk == strongSide ? 15 : 10;
	}

	public int GetWagesBeforeBonus()
	{
		// Returns the stored wages without the retiree halving that Wages applies.
		return wages;
	}

	// A retiree has his pension, so he works for half the wages.
	public int Wages()
	{
		// Integer division rounds down, so stored wages of 75 pay 37.
		return perk == Perks.Retiree ? wages / 2 : wages;
	}

	// Seconds of work a full energy lasts: the stronger, the longer.
	public float WorkTimeInSeconds()
	{
		// Example: strength 5 gives 1800 + 1800 = 3600 seconds.
		return 1800f + 360f * characteristics.strength;
	}

	public float EnergyInSeconds()
	{
		// energy starts at 1, giving the full work time; with energy 0.5 and strength 5 this gives
		// 1800 seconds.
		return energy * WorkTimeInSeconds();
	}

	[Serializable]
	public class Characteristics
	{
		public int accuracy, speed, strength, maxAccuracy, maxSpeed, maxStrength;

		public int[] Values(bool max)
		{
			// Both arrays keep the order accuracy, speed, strength, which TrainingPanel indexes by
			// position.
			return max ? new[] { maxAccuracy, maxSpeed, maxStrength } : new[] { accuracy, speed, strength };
		}
	}

	[Serializable]
	public class Dates
	{
		public DateTime dateOfReceiptOfAvailableTraining, dateOfReceiptOfSalary;
	}

	[Serializable]
	public class PerkSpeedAtOneShift
	{
		public int shift, percent;
	}

	[Serializable]
	public class TrainingInformation
	{
		public int amountOfTrainingCompleted;
		public DateTime endDate;
		public TrainingEffects trainingEffects = new TrainingEffects();
	}

	[Serializable]
	public class TrainingEffects
	{
		public bool willAccuracyIncrease, willSpeedIncrease, willStrengthIncrease, willWagesIncrease;
	}

	[Serializable]
	public class WorkInformation
	{
		public string standName;
		public int shift;
	}
}
