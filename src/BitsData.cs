namespace Intel.GALDETRO.Common.Data
{
    /// <summary>
    /// The larger program's bit-stream data; nothing here uses a member of it.
    /// </summary>
    public class BitsData
    {
    }
}
