/// <summary>
/// Declares nothing of its own; all behaviour comes from ChangeMaterialReactorImpl.
/// </summary>
public class ChangeMaterialReactor : ChangeMaterialReactorImpl
{
}
