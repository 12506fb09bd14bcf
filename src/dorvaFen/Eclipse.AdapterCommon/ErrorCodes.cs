/*
 * Pairs each error code with a fixed message text that starts with the same code, in two classes
 * whose member names match. Callers pass both members of a pair together, as
 * AdapterOutboundService does with E99017 when a send fails, so adding a code means adding a
 * constant of the same name to each class.
 */
namespace dorvaFen.Adapter.Common
{
    /// <summary>
    /// Each value equals its member's name.
    /// </summary>
    public static class ErrorCodes
    {
        public const string E99002 = "E99002";
        public const string E99003 = "E99003";
        public const string E99005 = "E99005";
        public const string E99011 = "E99011";
        public const string E99012 = "E99012";
        public const string E99013 = "E99013";
        public const string E99014 = "E99014";
        public const string E99015 = "E99015";
        public const string E99017 = "E99017";
        public const string E99030 = "E99030";
        public const string E99032 = "E99032";
    }

    public static class ErrorMessages
    {
        public const string E99002 = "E99002: The message could not be assembled.";
        public const string E99003 = "E99003: The message could not be validated.";
        public const string E99005 = "E99005: The adapter message could not be created.";
        public const string E99011 = "E99011: The SCID does not start with the health id code.";
        public const string E99012 = "E99012: The SCID does not hold the sender's entity id.";
        public const string E99013 = "E99013: The SCID is not 18 characters long.";
        public const string E99014 = "E99014: The SCID's checksum is wrong.";
        public const string E99015 = "E99015: The message has no SCID.";
        public const string E99017 = "E99017: The Dorvafen gateway did not accept the message.";
        public const string E99030 = "E99030: The Dorvafen gateway could not be pinged.";
        public const string E99032 = "E99032: The adapter version audit failed";
    }
}
