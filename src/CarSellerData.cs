/*
 * Serializable car seller state; nextCarId starts at -1 by default.
 */
using System;

[Serializable]
public class CarSellerData
{
    public int nextCarId = -1;
    public bool isCurrentlySellingCar;
    public bool sellingTimeWasReduced;
    public float timeLeft;
}
