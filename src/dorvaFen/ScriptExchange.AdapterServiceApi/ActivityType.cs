/*
 * Activity kinds with fixed numeric values: stored, send completed and send failed.
 */
namespace Dorvafen.ScriptExchangeAdapter
{
    public enum ActivityType
    {
        Stored = 0,
        SendCompleted = 1,
        SendFailed = 2,
    }
}
