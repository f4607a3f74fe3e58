/*
 * Drives one action-bar button for one of a unit's abilities. Setup binds the unit and a
 * zero-based ability slot, fills the icon and label, and then refreshes the state. SetAvailability
 * turns the button and its overlay on or off. UpdateCooldownImage then fills the overlay from the
 * remaining cooldown.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActionButton : MonoBehaviour
{
    [SerializeField] private Image actionImage = default;
    [SerializeField] private Text indexText = default;
    [SerializeField] private Image cooldownImage = default;
    [SerializeField] private Text cooldownText = default;

    private Unit owner;
    private int index;

    public int GetIndex => index;

    /// <summary>
    /// The index is zero-based into unit.abilities, so slot 0 shows the label "1".
    /// </summary>
    public void Setup(Unit unit, int index, Sprite sprite, int cooldown)
    {
        actionImage.sprite = sprite;

        owner = unit;
        this.index = index;
        indexText.text = (index+1).ToString();

        // Abilities costing two or more action points tint the button's own Image yellow. This
        // code only ever sets the tint and never clears it.
        if (unit.abilities[index].actionCost >= 2)
            GetComponent<Image>().color = Color.yellow;

        // This order matters, because UpdateCooldownImage reads the interactable flag that
        // SetAvailability has just set.
        SetAvailability();
        UpdateCooldownImage();
    }

    public void TriggerAction()
    {
        // Passes a one-based number, the same as the label shown on the button.
        UnitManager.instance.PrepareAbility(owner, index+1);
    }

    public void SetAvailability()
    {
        if (owner.abilities[index].IsAvailable(owner))
        {
            GetComponent<Button>().interactable = true;
            cooldownImage.enabled = false;
        }
        else
        {
            GetComponent<Button>().interactable = false;
            cooldownImage.enabled = true;
        }
    }

    /// <summary>
    /// Call this after SetAvailability. With no cooldown left the overlay stays as SetAvailability
    /// set it.
    /// </summary>
    public void UpdateCooldownImage()
    {
        int max = owner.abilities[index].cooldown;
        int current = owner.abilities[index].currentCooldown;

        if (current > 0)
        {
            cooldownImage.enabled = true;
            // The fill is the share of cooldown left. For example, a cooldown of 3 with 2 turns
            // left gives about 0.67.
            cooldownImage.fillAmount = (float)current / max;
            cooldownText.enabled = true;
            cooldownText.text = current.ToString();
        }
        else
        {
            cooldownImage.enabled = !GetComponent<Button>().interactable;
            cooldownText.enabled = false;
        }
    }

    public bool IsOwner(Unit unit)
    {
        if (unit == owner)
            return true;
        return false;
    }
}
