/*
 * Outbound channel; ConfirmationRequestHandler sends its serialized XML reply through it.
 */
namespace CaltaVo {
    public interface IMessageSender
    {
        void Send(string message);
    }
}
