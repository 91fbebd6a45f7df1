/// <summary>
/// Declares nothing of its own; all behaviour comes from AnimatorControllerSetterReactorImpl.
/// </summary>
public class AnimatorControllerSetterReactor : AnimatorControllerSetterReactorImpl
{
}
