using UI.Cards;

namespace UI.AppMenu.ImageReview
{
    /// <summary>
    /// Review type. 
    /// Is used to allow for two different methods of review for Photo and Print.
    /// </summary>
    public enum ReviewType
    {
        Photo,
        Print,
        /// <summary>
        /// Count is 2, the number of review types, and is not a type itself.
        /// </summary>
        Count
    }
}
