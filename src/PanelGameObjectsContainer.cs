using UnityEngine;

// The objects of one shown panel; a struct: PanelManager copies it out, clears it and writes it back
public struct PanelGameObjectsContainer
{
    public GameObject backgroundBehindPanel;
    public GameObject panelBackground;
    /// <summary>
    /// A default instance holds null in all three fields.
    /// </summary>
    public GameObject panel;
}
