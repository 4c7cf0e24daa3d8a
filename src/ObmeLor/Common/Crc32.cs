namespace ObmeLor.Common
{
    /// <summary>
    /// CRC-32 (the zip/PNG polynomial) whose register starts at the given seed; a seed of
    /// 0xFFFFFFFF gives the usual CRC-32.
    /// </summary>
    public static class Crc32
    {
        private const uint POLYNOMIAL = 0xEDB88320;

        private static readonly uint[] _table = CreateTable();

        public static uint Compute(uint seed, byte[] buffer)
        {
            uint crc = seed;
            for (int i = 0; i < buffer.Length; i++)
            {
                crc = (crc >> 8) ^ _table[(crc ^ buffer[i]) & 0xFF];
            }
            return ~crc;
        }

        private static uint[] CreateTable()
        {
            uint[] table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint entry = i;
                for (int bit = 0; bit < 8; bit++)
                {
                    entry = (entry & 1) != 0 ? (entry >> 1) ^ POLYNOMIAL : entry >> 1;
                }
                table[i] = entry;
            }
            return table;
        }
    }
}
