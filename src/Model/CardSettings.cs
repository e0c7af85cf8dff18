namespace CCCT.Model
{
    /// <summary>
    /// The settings file of a card (file 4): version, OSDP state, keys flag, and for a Set System
    /// card the 0xEE marker, card type and system type.
    /// </summary>
    public static class CardSettings
    {
        public const int currentSize = 6;
    }
}
