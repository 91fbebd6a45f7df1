/*
 * Anything that has a rank exposes it as a read-only integer.
 */
namespace UI.Cards.Element
{
    public interface IWithRank
    {
        int rank { get; }
    }
}
