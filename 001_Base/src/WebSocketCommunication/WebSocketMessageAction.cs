/*
 * Message actions for the web socket. They have no explicit values, so their order sets them to 0,
 * 1 and 2, and reordering them changes the numbers.
 */
namespace Alvono.Base.WebSocketCommunication
{
    public enum WebSocketMessageAction
    {
        PosTicketOrderCreated,
        UpdatePosTicketOrderState,
        KitchenStateChanged
    }
}
