/*
 * Whether an experience is placed on the target or at the center of the screen.
 */
namespace Targets
{
    public enum ExperienceLocation
    {
        Target,
        CenterScreen
    }
}
