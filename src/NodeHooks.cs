/// <summary>
/// Delegates that react to hooks and pull values from or push values to them, plus an interface for
/// refreshing hooks.
/// </summary>
public delegate void Reaction( NodeHookBase trigger, NodeHookBase hook );

public delegate T ValuePuller<T>( NodeHookBase hook );

public delegate void ValuePusher<T>( T value, NodeHookBase hook );

public interface iDynamicHooks
{
    void RefreshHooks();
}
