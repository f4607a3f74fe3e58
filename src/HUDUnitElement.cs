/*
 * Shows one unit in the HUD. SetUnit binds a Unit and registers this element with it through
 * SetHUDInfo. It then fills the attribute display through the base SetupAttributes, picks a name
 * and portrait by unit type, and rebuilds the status effect icons. Setup also writes the owning
 * player's name when that label exists. The element's own Image serves as the selection highlight,
 * and clicks pass the bound unit to the IngameHUD singleton.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HUDUnitElement : UnitInfoElement
{
    public UnitSpriteContainer sprites;
    public Image portrait;
    public TextMeshProUGUI playerName;
    public TextMeshProUGUI unitName;

    Unit unit;
    public Unit Unit
    {
        get
        {
            return unit;
        }
    }

    /// <summary>
    /// SetUnit runs first, and the player name is written only if the optional playerName label is
    /// assigned.
    /// </summary>
    public void Setup(Unit unit, IngamePlayer player)
    {
        SetUnit(unit);
        if(playerName != null)
        {
            playerName.text = player.playerName;
        }

    }

    public void SetUnit(Unit unit)
    {
        this.unit = unit;
        unit.SetHUDInfo(this);

        UnitAttributes attribs = unit.GetModifiedAttributes();
        SetupAttributes(attribs.currentResolve, attribs.maxResolve, attribs.actions, unit.type, unit.owner);

        // Types not listed fall to default, which keeps the name and portrait shown before.
        switch (unit.type)
        {
            case UNIT_TYPE.TYRONE:
                unitName.text = "Tyrone";
                portrait.sprite = sprites.portraitTyrone;
                break;
            case UNIT_TYPE.LILITH:
                unitName.text = "Lilith";
                portrait.sprite = sprites.portraitLilith;
                break;
            case UNIT_TYPE.GIDEON:
                unitName.text = "Gideon";
                portrait.sprite = sprites.portraitGideon;
                break;
            case UNIT_TYPE.NATHAN:
                unitName.text = "Nathan";
                portrait.sprite = sprites.portraitNathan;
                break;
            default:
                break;
        }

        UpdateEffects();

    }
    
    public void SetColor(Color col)
    {
        // Color.gray is (0.5, 0.5, 0.5, 1), so red (1, 0, 0) becomes (0.5, 0, 0), and the alpha is
        // then set to 0.5.
        var c = col * Color.gray;
        c.a = 0.5f;
        GetComponent<Image>().color = c;
    }

    public void ButtonUnitSelect()
    {
        // Passes null unless SetUnit has already run.
        IngameHUD.instance.ButtonUnitSelect(unit);
    }

    public void Select()
    {
        GetComponent<Image>().enabled = true;
    }

    public void Deselect()
    {
        GetComponent<Image>().enabled = false;
    }

    /// <summary>
    /// Adds one icon without clearing the bar, whereas UpdateEffects rebuilds the whole bar from
    /// unit.Effects.
    /// </summary>
    public void AddEffect(StatusEffect effect)
    {
        GameObject effectObj = Instantiate(statusEffectPrefab, statusEffectBar.gameObject.transform);
        effectObj.GetComponentInChildren<Image>(true).sprite = effect.Sprite;
        effectObj.GetComponent<Tooltip>().Setup(effect.EffectName, effect.Description);
    }

    public void RemoveEffect()
    {
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }

    public void UpdateEffects()
    {
        // Unity defers Destroy to the end of the frame, so the children can be removed while the
        // loop walks over them.
        foreach(Transform child in statusEffectBar.gameObject.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        foreach(StatusEffect effect in unit.Effects)
        {
            GameObject effectObj = Instantiate(statusEffectPrefab, statusEffectBar.gameObject.transform);
            effectObj.GetComponentInChildren<Image>(true).sprite = effect.Sprite;
            effectObj.GetComponent<Tooltip>().Setup(effect.EffectName, effect.Description);
        }
    }

}
