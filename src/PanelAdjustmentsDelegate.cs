using UnityEngine;

// Fills a panel that was just spawned (e.g. ProductionPanel.SpawnPanel)
public delegate void PanelAdjustmentsDelegate(GameObject panel);
