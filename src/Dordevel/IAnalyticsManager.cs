/*
 * An empty interface; it declares no members.
 */
namespace Dordevel
{
    public interface IAnalyticsManager
    {
    }
}
