/*
 * Holds the merchant's saved next appearance time and whether one was chosen.
 */
using System;

[Serializable]
public class MerchantData
{
	public DateTime nextDateTimeOfAppearance;
	public bool dateWasSelected;
}
