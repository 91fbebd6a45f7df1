// A hook of a behaviour node: what a Reaction, ValuePuller or ValuePusher (NodeHooks.cs) is called for.
// Nothing in src reads anything from a hook, so it carries nothing of its own.
public class NodeHookBase
{
}
