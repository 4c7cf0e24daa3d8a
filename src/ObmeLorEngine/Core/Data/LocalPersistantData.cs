using System.Collections.Generic;

namespace ObmeLorEngine.Core.Data
{
    /// <summary>
    /// The parts that make up the data kept on the device.
    /// </summary>
    public class LocalPersistantData
    {
        public LocalPersistantData()
        {
            DataComponents = new List<ILocalGameDataComponent>();
        }

        public List<ILocalGameDataComponent> DataComponents { get; private set; }
    }
}
