/*
 * Inherits AttackAbility's targeting and firing flow unchanged, adding no members.
 */
using UnityEngine;

public class DisruptiveShotAbility : AttackAbility, IAbility
{
}
