/*
 * Drives a unit's action panel in three modes (ability, attack and team combo attack), with the
 * current mode held in panelState. SetStateAbility and SetStateAttack pick the mode and the unit,
 * then call UpdateState, which sets button labels, button visibility and the description.
 * SetStateAttack also fills the main stat texts and rebuilds the breakdown rows. Breakdown rows
 * are copies of the DetailStat prefab placed under the hit and damage transforms, and they are
 * cleared before each rebuild. Both button handlers act on the unit stored by the last SetState
 * call, so one of those must run first.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class ActionPanel : MonoBehaviour
{
    /// <summary>
    /// Chosen mode. UpdateState, SetAttackStats and UpdateDetails all branch on it, so it must be
    /// set before any of them is called.
    /// </summary>
    ActionPanelState panelState;

    [SerializeField]
    private string hitBuffName = "Hit Buffs";
    [SerializeField]
    private string hitBonusName = "Combo Bonus";

    [SerializeField]
    private string damageBuffName = "Damage Buffs";
    [SerializeField]
    private string comboDamageName = "Combo Damage";

    [SerializeField]
    private Color normalColor = Color.white;
    [SerializeField]
    private Color goodColor = Color.green;
    [SerializeField]
    private Color badColor = Color.red;

    [SerializeField]
    private GameObject comboIcons;
    [SerializeField]
    private GameObject heroButtons;
    [SerializeField]
    private GameObject attackButton;
    [SerializeField]
    private GameObject comboButton;
    [SerializeField]
    private GameObject description;
    [SerializeField]
    private GameObject leftDetailGroup;
    [SerializeField]
    private GameObject rightDetailGroup;
    [SerializeField]
    private Transform hitDetailTransform;
    [SerializeField]
    private Transform damageDetailTransform;
    [SerializeField]
    private DetailStat detailStatPrefab;
    [SerializeField]
    private GameObject mainAttackStats;
    [SerializeField]
    private TextMeshProUGUI hitChanceText;
    [SerializeField]
    private TextMeshProUGUI damageText;
    [SerializeField]
    private GameObject mainCritStats;
    [SerializeField]
    private TextMeshProUGUI critChanceText;
    [SerializeField]
    private TextMeshProUGUI critDamageText;

    /// <summary>
    /// Unit stored by the last SetState call; TriggerAttackCombo does nothing while it is null.
    /// </summary>
    private Unit currentUnit;

    public void TriggerAttack()
    {
        if (currentUnit != null)
        {
            // Input is forwarded only while the unit waits for it, so clicks at other times have
            // no effect.
            if (currentUnit.isWaitingForInput)
            {
                // focus player to choose targets
                UnitManager.instance.SetAbilityInput(currentUnit, GameManager.GetLocalPlayerInstance()?.focusedTile);
            }
        }
        else
        {
            // With no unit there is nothing to attack with, so the panel hides itself.
            gameObject.SetActive(false);
        }
    }

    public void TriggerAttackCombo()
    {
        if (currentUnit != null)
        {
            currentUnit.InitializeComboCurrent();
        }
    }

    public void SetStateAbility(Unit unit)
    {
        panelState = ActionPanelState.ABILITY;
        currentUnit = unit;
        UpdateState(unit);
        // Ability mode shows no breakdown, so both detail groups are hidden after UpdateState
        // runs.
        leftDetailGroup.SetActive(false);
        rightDetailGroup.SetActive(false);
    }

    public void SetStateAttack(AttackStats attackStats, Unit unit)
    {
        if (attackStats == null)
        {
            // Null stats mean there is no attack to show, so the panel hides and no mode, unit or
            // stats are set.
            gameObject.SetActive(false);
            return;
        }

        currentUnit = unit;

        // set state based on combotarget
        if (currentUnit.GetCurrentTarget().IsComboTargeted())
        {
            panelState = ActionPanelState.COMBO;
        }
        else
        {
            panelState = ActionPanelState.ATTACK;
        }

        UpdateState(unit);
        // The target's combo stack count drives both the main stat colours and the combo rows of
        // the breakdown.
        SetAttackStats(attackStats, currentUnit.GetCurrentTarget().GetComboStack());
        UpdateDetails(attackStats, currentUnit.GetCurrentTarget().GetComboStack());
    }

    public void UpdateState(Unit unit)
    {
        switch (panelState)
        {
            case ActionPanelState.ATTACK:
                comboButton.SetActive(true);
                attackButton.SetActive(true);
                // Combo mode may have disabled the combo button, so attack mode re-enables it
                // here.
                comboButton.GetComponent<Button>().interactable = true;
                comboButton.GetComponentInChildren<Text>().text = "Team Attack";
                UpdateDescription(unit.abilities[unit.lastActiveAbility].description);

                attackButton.GetComponentInChildren<Text>().text = "Fire Weapon";
                ShowComboIcons(false);
                break;
            case ActionPanelState.COMBO:
                // In combo mode the unit that started the combo gets a start button. Every other
                // unit gets a join button, which is disabled while that unit is already performing
                // the combo.
                if (currentUnit.GetCurrentTarget().IsComboTargeted())
                {
                    if (currentUnit?.GetCurrentTarget()?.GetComboStarter == currentUnit)
                    {
                        attackButton.SetActive(true);
                        attackButton.GetComponentInChildren<Text>().text = "Start Team Attack";
                        UpdateDescription("Start the attack for all involved units.");
                        comboButton.SetActive(false);
                    }
                    else
                    {
                        attackButton.SetActive(false);
                        comboButton.SetActive(true);
                        if (unit.IsPerformingCombo)
                        {
                            comboButton.GetComponent<Button>().interactable = false;
                        }
                        else
                        {
                            comboButton.GetComponent<Button>().interactable = true;
                        }
                        comboButton.GetComponentInChildren<Text>().text = "Join Team Attack";
                        UpdateDescription("Join the existing attack for bonus stats.");
                    }
                }
                // All icons are hidden first, then one icon per combo unit is shown, starting at
                // the first child. With 3 combo units, children 0 to 2 are shown. comboIcons needs
                // at least as many children as there are combo units, or GetChild throws.
                ShowComboIcons(false);
                for (int i = 0; i < currentUnit.GetCurrentTarget().GetComboUnits().Count; i++)
                {
                    comboIcons.transform.GetChild(i).gameObject.SetActive(true);
                }
                break;
            case ActionPanelState.ABILITY:
                comboButton.SetActive(false);
                attackButton.SetActive(true);
                ShowComboIcons(false);
                attackButton.GetComponentInChildren<Text>().text = unit.abilities[unit.lastActiveAbility].name;
                description.SetActive(true);
                // Both main stat blocks are hidden, and SetAttackStats skips this mode, so no
                // attack numbers stay visible.
                mainAttackStats.SetActive(false);
                mainCritStats.SetActive(false);
                UpdateDescription(unit.abilities[unit.lastActiveAbility].description);
                break;
        }
    }

    private void ShowComboIcons(bool show)
    {
        foreach (Transform child in comboIcons.transform)
        {
            child.gameObject.SetActive(show);
        }
    }

    private void UpdateDescription(string text)
    {
        description.GetComponentInChildren<TextMeshProUGUI>().text = text;
    }

    public void SetAttackStats(AttackStats attackStats, int comboAmount)
    {
        if (panelState != ActionPanelState.ABILITY)
        {
            // Skipped in ability mode, which leaves the blocks hidden by UpdateState.
            mainAttackStats.SetActive(true);
            hitChanceText.text = attackStats.hitChance.ToString() + "% Hit";
            // Colours turn good only when more than one unit is stacked. A stack of 1 keeps normal
            // colours, although UpdateDetails still adds a combo hit row for it.
            if (comboAmount > 1)
            {
                hitChanceText.color = goodColor;
                damageText.color = goodColor;
                critChanceText.color = goodColor;
            }
            else
            {
                hitChanceText.color = normalColor;
                damageText.color = normalColor;
                critChanceText.color = normalColor;
            }
            damageText.text = attackStats.minDamage.ToString() + " - " + attackStats.maxDamage.ToString() + " Damage";
            critChanceText.text = attackStats.critChance.ToString() + "% Crit";
        }
    }

    private void UpdateDetails(AttackStats attackStats, int comboAmount)
    {
        // Old rows are removed first so that repeated calls do not pile up rows.
        ClearDetails();

        // Ability mode has no breakdown, so the groups are hidden and no rows are created.
        if (panelState == ActionPanelState.ABILITY)
        {
            leftDetailGroup.SetActive(false);
            rightDetailGroup.SetActive(false);
            return;
        }
        else
        {
            leftDetailGroup.SetActive(true);
            rightDetailGroup.SetActive(true);
        }

        // ABILITY STATS
        CreateHitDetail(attackStats.aim, "Aim", normalColor);
        CreateHitDetail(attackStats.weaponRange, "Weapon Range", normalColor);
        if (attackStats.isFlanked)
        {
            CreateHitDetail(attackStats.flankingHitBonus, "Flanked", normalColor);
        }

        // COMBO STATS
        if (comboAmount > 0)
        {
            // The combo hit row scales with the stack: comboHitBonus 10 with a stack of 3 gives a
            // 30% row.
            CreateHitDetail(attackStats.comboHitBonus * comboAmount, hitBonusName, goodColor);
        }
        // These rows are added even when their value is zero.
        CreateHitDetail(attackStats.highGroundBonus, "High Ground", goodColor);
        CreateHitDetail(attackStats.hitBuffBoni, hitBuffName, goodColor);

        // TARGET STATS
        CreateHitDetail(attackStats.targetDodgeDebuffs, "Enemy Debuffs", goodColor);
        CreateHitDetail(attackStats.targetDodge, "Enemy Dodge", badColor);
        CreateHitDetail(attackStats.targetCover, "Enemy Cover", badColor);

        // COMBO STAT
        CreateDamageDetail(attackStats.comboDamageBonus * comboAmount, comboDamageName, goodColor);
        CreateDamageDetail(attackStats.damageBuffBoni, damageBuffName, goodColor);

        // TARGET STATS
        CreateDamageDetail(attackStats.targetDamageDebuffs, "Enemy Protection", badColor);

        // TEAM STAT
        if (comboAmount > 0)
        {
            // Adds 5 per stacked unit, so a stack of 2 shows 10.
            CreateDamageDetail(5 * comboAmount, "Team Bonus", goodColor);
        }
        if (attackStats.isFlanked)
        {
            CreateDamageDetail(attackStats.flankingCritBonus, "Flanked", goodColor);
        }
    }

    /// <summary>
    /// Public counterpart of UpdateDescription that writes to the same text component.
    /// </summary>
    public void SetDescription(string descr_)
    {
        description.GetComponentInChildren<TextMeshProUGUI>().text = descr_;
    }

    /// <summary>
    /// Hit and damage rows differ only in parent and format. Hit rows go under hitDetailTransform
    /// with a % sign, and damage rows go under damageDetailTransform as bare numbers.
    /// </summary>
    private void CreateHitDetail(int stat, string statName, Color col)
    {
        DetailStat d = Instantiate(detailStatPrefab, hitDetailTransform);
        d.statName.text = statName;
        d.statName.color = col;
        d.statValue.text = stat.ToString() + "%";
        d.statValue.color = col;
    }
    private void CreateDamageDetail(int stat, string statName, Color col)
    {
        DetailStat d = Instantiate(detailStatPrefab, damageDetailTransform);
        d.statName.text = statName;
        d.statName.color = col;
        d.statValue.text = stat.ToString();
        d.statValue.color = col;
    }

    /// <summary>
    /// Only children that carry a DetailStat are removed, so other children of the two transforms
    /// stay. Destroy takes effect at the end of the frame, so removed rows still exist until then.
    /// </summary>
    private void ClearDetails()
    {
        foreach (Transform child in hitDetailTransform)
        {
            if (child.GetComponent<DetailStat>())
            {
                Destroy(child.gameObject);
            }
        }
        foreach (Transform child in damageDetailTransform)
        {
            if (child.GetComponent<DetailStat>())
            {
                Destroy(child.gameObject);
            }
        }
    }
}
