namespace Alvono.Base.Base.Enums
{
    public enum OrderState
    {
        /// <summary>
        /// The lower-case members continue from Stopped = 6, so closed is 7, closed_refund is 8 and
        /// stopped is 9. That makes Finished 7, Deleted 8, Open 2, InProgress 1 and None 0. Closed
        /// (4) and closed (7) differ only in case and are different values. Aliases share a number,
        /// so one switch cannot hold case labels for both Open and OnHold.
        /// </summary>
        New = 1, OnHold = 2, Paid = 3, Closed = 4, Refunded = 5, Stopped = 6,
        // the states a kitchen screen keeps for an order
        closed, closed_refund, stopped,
        Finished = closed, // the kitchen screen stores a done order as closed and its history and cache clean-up read it as Finished
        // the names the till gives an order: not yet a state, parked (open, on hold), sent to the kitchen, refunded on the kitchen screen
        None = 0, Open = OnHold, InProgress = New, Deleted = closed_refund
    }
}
