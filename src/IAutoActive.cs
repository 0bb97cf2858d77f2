/// <summary>
/// Marks a perk that becomes active by itself, without the player starting it.
/// </summary>
public interface IAutoActive
{
}
