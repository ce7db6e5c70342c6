/*
 * Enables a Unity button only while the player can afford its price in money or crystals. It
 * rechecks when the matching amount-changed event fires, or on a fixed interval through the
 * coroutine, and each check also asks a QuickButtons parent to refresh.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class PayButton : MonoBehaviour
{

    [HideInInspector]
    public ulong price;

    //Define the type of this button
    PayButtonType m_type;

    Button button;

    string AmountChangedEvent { get { return m_type == PayButtonType.Money ? "moneyAmountChanged" : "crystalsAmountChanged"; } }

    //init
    public void SetTypeAndPrice(PayButtonType type, long price)
    {
        // Removes the listener under the previous type's event name before m_type changes, since
        // the name depends on the type.
        EventManager.RemoveListener(AmountChangedEvent, SetInteractable);
        this.m_type = type;
        // Convert.ToUInt64 throws OverflowException for a negative price.
        this.price = Convert.ToUInt64(price);

        button = GetComponent<Button>();

        //init once
        SetInteractable();
        EventManager.AddListener(AmountChangedEvent, SetInteractable);
    }

    void OnDestroy()
    {
        EventManager.RemoveListener(AmountChangedEvent, SetInteractable);
    }

    public void SetInteractable()
    {
        button.interactable = m_type == PayButtonType.Money ? Player.HasEnoughMoney(this.price) : Player.HasEnoughCrystals(Convert.ToInt64(this.price));
        QuickButtons parent = transform.parent.GetComponent<QuickButtons>();
        if (parent != null)
        {
            parent.UpdateButtons(false);
        }
    }

    public IEnumerator UpdateSetInteractable(PayButtonType type, float time)
    {
        this.m_type = type;
        this.button = GetComponent<Button>();

        // Unity reports a destroyed component as null, so the loop stops after destruction.
        while (this != null)
        {
            SetInteractable();
            yield return new WaitForSeconds(time);
        }

    }



}
