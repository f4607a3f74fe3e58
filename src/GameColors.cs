/*
 * An inspector-set colour palette with four player-slot colours, an enemy colour and feedback
 * colours for crits, damage, positive and negative results and combos. Each colour is exposed only
 * through a read-only property. A field left unassigned keeps the default Color, which is fully
 * transparent black.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New GameColors", menuName = "Resolve/Containers/GameColors")]
public class GameColors : ScriptableObject
{
    [SerializeField] private Color playerOne = default;
    [SerializeField] private Color playerTwo = default;
    [SerializeField] private Color playerThree = default;
    [SerializeField] private Color playerFour = default;
    [SerializeField] private Color enemy = default;
    [SerializeField] private Color criticalHit = default;
    [SerializeField] private Color damage = default;
    [SerializeField] private Color positiveFeedback = default;
    [SerializeField] private Color negativeFeedback = default;
    [SerializeField] private Color combo = default;

    public Color PlayerOne => playerOne;
    public Color PlayerTwo => playerTwo;
    public Color PlayerThree => playerThree;
    public Color PlayerFour => playerFour;
    public Color Enemy => enemy;
    public Color CriticalHit => criticalHit;
    public Color Damage => damage;
    public Color PositiveFeedback => positiveFeedback;
    public Color NegativeFeedback => negativeFeedback;
    public Color Combo => combo;
}
