public enum Problem
{
    /// <summary>
    /// Named problems; among them are ranking and parking cars.
    /// </summary>
    TokenInVersion83, Ranking, ParkingCars
}
