namespace Intel.GALDETRO.Hardware.Flash
{
    /// <summary>
    /// The larger program's base for flash devices; nothing here uses a member of it.
    /// </summary>
    public abstract class FlashBase
    {
    }
}
