namespace Targets
{
    /// <summary>
    /// Interface basically attempting to say anything initialized by Zenject can
    /// perform some basic functions. Used to allow a list to store general IInitializableTargets.
    /// </summary>
    public interface IInitializableTarget : IARTarget
    {
        /// <summary>
        /// Initializes all information the target might need.
        /// </summary>
        void BeginDownloading();
    }
}
