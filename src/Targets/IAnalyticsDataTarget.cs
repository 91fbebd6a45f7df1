/*
 * Exposes the target, project and content ids as strings.
 */
namespace Targets
{
    public interface IAnalyticsDataTarget
    {
        string TargetID { get; }
        string ProjectID { get; }
        string ContentID { get; }
    }
}
