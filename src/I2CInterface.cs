namespace Intel.GALDETRO.Services.I2C
{
    /// <summary>
    /// The larger program's I2C bus: the members that its callers use.
    /// </summary>
    public interface I2CInterface
    {
        void Open();
        void Close();
        void Write(byte deviceAddress, byte[] data);
        byte[] ReadBuffer(byte deviceAddress, int length);
    }
}
