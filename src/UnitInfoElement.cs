using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a unit's resolve and action points; base of the hero panels and the unit flags.
/// </summary>
public class UnitInfoElement : MonoBehaviour
{
    [SerializeField]
    protected Transform statusEffectBar = null;
    [SerializeField]
    protected GameObject statusEffectPrefab = null;

    [SerializeField]
    protected TextMeshProUGUI resolveText = null;
    [SerializeField]
    protected Image resolveBar = null;
    [SerializeField]
    protected TextMeshProUGUI actionPointsText = null;

    protected Animator animator;

    protected int maxResolve;

    /// <summary>
    /// The resolve bar takes the owner's colour.
    /// </summary>
    public void SetupAttributes(int currentResolve, int maxResolve, int actions, UNIT_TYPE type, int owner)
    {
        this.maxResolve = maxResolve;

        if (resolveBar != null)
        {
            resolveBar.color = BoardHighlighting.GetColor(owner);
        }

        UpdateResolve(currentResolve);
        UpdateActionPoints(actions);
    }

    /// <summary>
    /// Shown as current/max, for example "7/10", with the bar filled to the same share.
    /// </summary>
    public void UpdateResolve(int currentResolve)
    {
        if (resolveText != null)
        {
            resolveText.text = currentResolve + "/" + maxResolve;
        }
        if (resolveBar != null)
        {
            resolveBar.fillAmount = maxResolve > 0 ? (float)currentResolve / maxResolve : 0f;
        }
    }

    public void UpdateActionPoints(int actionPoints)
    {
        if (actionPointsText != null)
        {
            actionPointsText.text = actionPoints.ToString();
        }
    }
}
