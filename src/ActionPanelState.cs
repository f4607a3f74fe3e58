/// <summary>
/// Three states for an action panel: ATTACK, ABILITY or COMBO.
/// </summary>
public enum ActionPanelState
{
    ATTACK,
    ABILITY,
    COMBO
}
