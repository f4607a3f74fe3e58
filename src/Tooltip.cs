/*
 * Holds a title and description, set in the inspector or by Setup, and asks the in-game HUD to
 * show or hide a tooltip with them.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tooltip : MonoBehaviour
{
    [SerializeField]
    private string title;
    [SerializeField]
    private string description;

    public void Setup(string title, string description)
    {
        this.title = title;
        this.description = description;
    }

    public void ShowToolTip()
    {
        IngameHUD.instance.TriggerTooltip(title, description);
    }

    public void HideToolTip()
    {
        IngameHUD.instance.HideToolTip();
    }
}
