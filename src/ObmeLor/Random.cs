namespace ObmeLor
{
    /// <summary>
    /// Random helpers over the engine's random generator (so a set Random.seed repeats them).
    /// </summary>
    public static class Random
    {
        /// <summary>
        /// A string of the given length made of characters picked at random from the alphabet.
        /// </summary>
        public static string RandomString(int length, string alphabet)
        {
            char[] chars = new char[length];
            for (int i = 0; i < length; i++)
            {
                chars[i] = alphabet[UnityEngine.Random.Range(0, alphabet.Length)];
            }
            return new string(chars);
        }
    }
}
