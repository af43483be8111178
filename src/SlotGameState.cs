namespace SLOTGAME
{
    /// <summary>
    /// ready: the slot takes a spin; running: reels are turning or a result is being shown.
    /// </summary>
    public enum SlotGameState
    {
        ready,
        running
    }
}
