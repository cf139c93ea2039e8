/*
 * Maps an EWS value state number to its name by array index; numbers outside 0–4 come back as
 * their digits.
 */
namespace Client.Infrastructure.Converter
{
    /// <summary>Text of an EWS value state.</summary>
    public static class ValueItemStateConverter
    {
        private static readonly string[] StateNames = { "Good", "Uncertain", "Forced", "Offline", "Error" };

        public static string Convert(int state)
        {
            // For example, 2 gives "Forced", while 7 gives "7" and -1 gives "-1".
            if (state >= 0 && state < StateNames.Length)
            {
                return StateNames[state];
            }
            return state.ToString();
        }
    }
}
