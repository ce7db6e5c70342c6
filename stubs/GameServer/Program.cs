// Stand-in for the game's REST server (placeholder until written).
Console.WriteLine("GameServer");
