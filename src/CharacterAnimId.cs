namespace DraroRia
{
    /// <summary>
    /// Animation slots of the player's model; the energy shot plays in slot 3.
    /// </summary>
    public enum CharacterAnimId
    {
        ATTACK = 3
    }
}
