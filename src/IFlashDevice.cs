namespace Intel.GALDETRO.Hardware.Flash
{
    /// <summary>
    /// The larger program's flash device: the members that its callers use.
    /// </summary>
    public interface IFlashDevice
    {
        void Open();
        void Close();
        void ProgramFlash(string pathToFile);
        void ReloadFPGA();
    }
}
