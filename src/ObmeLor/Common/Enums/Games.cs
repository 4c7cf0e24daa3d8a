namespace ObmeLor.Common.Enums
{
    /// <summary>
    /// The company's games; a GameManager says which one it runs.
    /// </summary>
    public enum Games
    {
        BBL
    }
}
