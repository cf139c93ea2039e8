namespace Client.Infrastructure.DataModel
{
    public enum ValidationEventType
    {
        XMLSchema,
        ContractConformance
    }

    /// <summary>A server answer that does not conform to the EWS specification.</summary>
    public class ValidationEvent
    {
        public ValidationEventType ValidationIssueType { get; set; }

        public string Message { get; set; }

        public string Details { get; set; }
    }
}
