/*
 * Holds the name and value texts that ActionPanel fills for breakdown rows.
 */
using UnityEngine;

using TMPro;

public class DetailStat : MonoBehaviour
{
    public TextMeshProUGUI statName;
    public TextMeshProUGUI statValue;
    public Color textColor;
}
