namespace Client.Infrastructure
{
    /// <summary>Culture the client formats and parses with.</summary>
    public static class XmlEncoding
    {
        public const string CultureString = "en-US";
    }
}
