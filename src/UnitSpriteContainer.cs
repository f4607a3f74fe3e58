/*
 * An asset holding one portrait per unit type, plus Image references for a resolve segment and a
 * buff icon. GetPortrait chooses the portrait by unit type.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "New UnitSpriteContainer", menuName = "Resolve/Containers/UnitSpriteContainer")]
public class UnitSpriteContainer : ScriptableObject
{
    public Sprite portraitTyrone;
    public Sprite portraitNathan;
    public Sprite portraitLilith;
    public Sprite portraitGideon;
    public Sprite portraitEnemy;

    public Image resolveSegment;
    public Image buff;

    internal Sprite GetPortrait(UNIT_TYPE type)
    {
        switch (type)
        {
            case UNIT_TYPE.TYRONE:
                return portraitTyrone;
            case UNIT_TYPE.NATHAN:
                return portraitNathan;
            case UNIT_TYPE.LILITH:
                return portraitLilith;
            case UNIT_TYPE.GIDEON:
                return portraitGideon;
            case UNIT_TYPE.ENEMY:
                return portraitEnemy;
            // A type that is not listed gets a fallback portrait, so an unmatched type returns a
            // sprite rather than nothing.
            default:
                return portraitNathan;
        }
    }
}
