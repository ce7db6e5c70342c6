using Assets.Scripts.Production_line.OfflineIncome;
/// <summary>
/// Класс для хранения данных об машинах
/// </summary>
public class CarContainer
{
    //Машина
    public Car car;
    //Идентификатор
    public int? id;
    //Подешевевшая ли машина
    public bool lowerPrice;
    /// <summary>
    /// Stores the arguments as given without checks; id may be null.
    /// </summary>
    public CarContainer(Car car, int? id, bool lowerPrice)
    {
        this.car = car;
        this.id = id;
        this.lowerPrice = lowerPrice;
    }
}
