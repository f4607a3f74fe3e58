/// <summary>
/// An interface with no members, so a class that implements it takes on no obligations.
/// </summary>
public interface IAbility
{
}
