/*
 * An asset exposing two combat effect prefabs through read-only properties. Their private setters
 * are empty, so assignment through them does nothing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New CombatVFXContainer", menuName = "Resolve/Containers/CombatVFXContainer")]
public class CombatVFXContainer : ScriptableObject
{
    [SerializeField] private GameObject environmentHit01 = default;
    [SerializeField] private GameObject summonEffect = default;

    public GameObject EnvironmentHit01 { get => environmentHit01; private set { } }
    public GameObject SummonEffect { get => summonEffect; private set { } }
}
