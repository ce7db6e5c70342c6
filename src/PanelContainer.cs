/*
 * Groups one panel's kind, objects, scroll view and callbacks as plain data, with no behavior of
 * its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PanelContainer
{
    public Panel type;
    public PanelGameObjectsContainer panelGameObjectsContainer;
    public ScrollRect scrollRect;

    public UnityAction<GameObject> refreshPanel;
    public UnityAction<GameObject> refreshInformationInPanel;
    public UnityAction onClosePanel;

    /// <summary>
    /// In ScrollRect's vertical normalized scale, 1 is the top.
    /// </summary>
    public float verticalNormalizedPosition = 1;
}
