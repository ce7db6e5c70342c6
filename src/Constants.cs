using System;

// Values that stay from one prestige to the next, as SaveGame keeps them: the field names are the save keys.
[Serializable]
public class Constants {
    public float percentOfIncreasePriceOfCars;
}
