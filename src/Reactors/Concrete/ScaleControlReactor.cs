/// <summary>
/// Declares nothing of its own; all behaviour comes from ScaleControlReactorImpl.
/// </summary>
public class ScaleControlReactor : ScaleControlReactorImpl
{
}
