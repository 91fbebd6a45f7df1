/*
 * Responds to a switch to a given card state, such as Front or Back.
 */
namespace UI.Cards.Element 
{
    public interface ICardStateSwitchResponder
    {
        void SwitchToState( CardState cardState );
    }
}
