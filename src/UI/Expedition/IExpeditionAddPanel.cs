using UnityEngine;

// A panel of the new expedition window that picks what goes into a slot.
public interface IExpeditionAddPanel
{
    void ActivatePanel();
    GameObject GetPanelGO();
}
