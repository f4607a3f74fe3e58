/*
 * Button for one enemy in range of the player's unit: Setup shows the hit chance as coloured text,
 * picks the enemy icon, tints it when flanked and shows a co-op marker when the target is
 * combo-targeted. Clicking targets that enemy if the unit awaits input, otherwise resets the
 * unit's ability.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnitInRangeButton : MonoBehaviour
{
    Unit ownUnit;
    Unit targetUnit;

    [SerializeField]
    private Image icon;
    [SerializeField]
    private Sprite enemyIcon;
    [SerializeField]
    private Sprite enemyPriestIcon;
    [SerializeField]
    private Image coopIndicator;
    [SerializeField]
    private TextMeshProUGUI hitChanceText;
    public Unit GetTarget()
    {
        return targetUnit;
    }

    public void Setup(Unit _ownUnit, Unit _targetUnit, int hitChance)
    {
        ownUnit = _ownUnit;
        targetUnit = _targetUnit;

        hitChanceText.text = hitChance.ToString() + "%";

        // Colour runs from red to yellow over 0 to 49 and from yellow to the positive colour over
        // 50 to 100: 25 gives the midpoint of red and yellow, 75 the midpoint of yellow and
        // positive.
        if(hitChance < 50)
        {
            hitChanceText.color = Color.Lerp(Color.red, Color.yellow, (hitChance / 100f) * 2);
        }

        if (hitChance >= 50)
        {
            hitChanceText.color = Color.Lerp(Color.yellow, GameManager.Instance.GameColors.PositiveFeedback, ((hitChance - 50) * 2 / 100f));
        }


        // PriestEnemy is tested first so it takes precedence over the general Enemy icon; other
        // targets keep the current sprite.
        if (targetUnit is PriestEnemy)
        {
            icon.sprite = enemyPriestIcon;
        }
        else if (targetUnit is Enemy)
        {
            icon.sprite = enemyIcon;
        }

        if (ownUnit.GetTargetFlanked(targetUnit))
        {
            icon.color = GameManager.Instance.GameColors.CriticalHit;
        }
        else
        {
            icon.color = GameManager.Instance.GameColors.Enemy;
        }

        if (targetUnit.IsComboTargeted())
        {
            coopIndicator.enabled = true;
        }
        else
        {
            coopIndicator.enabled = false;
        }
    }
    public void TriggerAttack()
    {
        // Ignored unless it is this unit's turn and no combo is in progress.
        if (!ownUnit.IsTurnActive || ownUnit.IsPerformingCombo)
            return;

        if (ownUnit?.isWaitingForInput ?? false)
        {
            UnitManager.instance.TargetEnemy(ownUnit, targetUnit);
        }
        else
        {
            UnitManager.instance.ResetAbility(ownUnit);
        }
    }
}
