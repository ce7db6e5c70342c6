using System;

// The factory state that the old version of the game kept in its "dataFromFile" JSON.
[Serializable]
public class DataFromFile {
    public DateTime gameTime;
    public ProductionControllerData productionController = new ProductionControllerData();
    public StorehouseData storehouse = new StorehouseData();
    public MerchantData merchant = new MerchantData();
}
