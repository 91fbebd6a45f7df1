/// <summary>
/// Declares nothing of its own; all behaviour comes from AddToFavoritesReactorImpl.
/// </summary>
public class AddToFavoritesReactor : AddToFavoritesReactorImpl
{
}
