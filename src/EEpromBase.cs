using System;

namespace Intel.GALDETRO.Hardware.EEproms
{
    /// <summary>
    /// The larger program's base for EEPROM burners: a burner sends its messages and progress
    /// values, and the caller's screen receives them through these events.
    /// </summary>
    public abstract class EEpromBase
    {
        public event Action<string> MessageSent;

        public event Action<int> ProgressBarMaxSet;

        public event Action<int> ProgressBarUpdated;

        public abstract void BurnEEprom(byte[] buffer);

        protected void SendMessage(string message)
        {
            MessageSent?.Invoke(message);
        }

        protected void SetProgressBarMax(int maximum)
        {
            ProgressBarMaxSet?.Invoke(maximum);
        }

        protected void UpdateProgressBar(int value)
        {
            ProgressBarUpdated?.Invoke(value);
        }
    }
}
