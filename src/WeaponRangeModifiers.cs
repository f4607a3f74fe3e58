/*
 * Three inspector-edited tables of integer modifiers, one each for short, medium and long weapon
 * range, all indexed by distance. OnValidate keeps every table at SIZE entries.
 */
using UnityEngine;

[CreateAssetMenu(fileName="New WeaponRangeModifiers", menuName="Resolve/Containers/WeaponRangeModifiers")]
public class WeaponRangeModifiers : ScriptableObject
{
    /// <summary>
    /// The fixed table length. Valid distances therefore run from 0 to 27.
    /// </summary>
    public const int SIZE = 28;

    [SerializeField] private int[] rangeShort = new int[SIZE];
    [SerializeField] private int[] rangeMedium = new int[SIZE];
    [SerializeField] private int[] rangeLong = new int[SIZE];

    /// <summary>
    /// Each getter indexes its table directly with no bounds check. A distance outside 0 to 27
    /// throws IndexOutOfRangeException.
    /// </summary>
    public int GetShortModifier(int distance) { return rangeShort[distance]; }
    public int GetMediumModifier(int distance) { return rangeMedium[distance]; }
    public int GetLongModifier(int distance) { return rangeLong[distance]; }

    /// <summary>
    /// This runs when the asset is edited in the inspector. Array.Resize keeps the existing entries
    /// up to SIZE, drops any extra entries and pads a short table with zeros. So a 25-entry table
    /// gains three zero modifiers at distances 25 to 27.
    /// </summary>
    private void OnValidate()
    {
        if (rangeShort.Length != SIZE)
        {
            Debug.LogWarning("Don't change the 'ints' field's array size!");
            System.Array.Resize(ref rangeShort, SIZE);
        }
        if (rangeMedium.Length != SIZE)
        {
            Debug.LogWarning("Don't change the 'ints' field's array size!");
            System.Array.Resize(ref rangeMedium, SIZE);
        }
        if (rangeLong.Length != SIZE)
        {
            Debug.LogWarning("Don't change the 'ints' field's array size!");
            System.Array.Resize(ref rangeLong, SIZE);
        }
    }
}
