/*
 * An asset exposing five unit effect prefabs through read-only properties. The backing fields are
 * private and serialized, so they can only be set in the inspector.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New UnitVFXContainer", menuName = "Resolve/Containers/UnitVFXContainer")]
public class UnitVFXContainer : ScriptableObject
{
    [SerializeField] private GameObject disruptiveShot = default;
    [SerializeField] private GameObject buff_01 = default;
    [SerializeField] private GameObject buffInspire = default;
    [SerializeField] private GameObject buffInspireSingle = default;
    [SerializeField] private GameObject summon = default;

    public GameObject DisruptiveShot => disruptiveShot;
    public GameObject Buff_01 => buff_01;
    public GameObject BuffInspire => buffInspire;
    public GameObject BuffInspireSingle => buffInspireSingle;
    public GameObject Summon => summon;
}
