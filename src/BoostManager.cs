/// <summary>
/// Set by Coin, Star and Clock when the ball takes a pickup.
/// </summary>
public class BoostManager
{
    public static bool IsTriggered;
}
