using Alvono.Base.PosTicket.Base;
using System;
using Lantetec.Ticketstorage;

namespace Lantetec.Ticketstorage.Extensions
{
    /// <summary>
    /// Extensions for the TransactionStorageItem.
    /// </summary>
    public static class PosticketStorageItemExtensions
    {
        /// <summary>
        /// Check if the transaction is locked for refund at the moment.
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public static bool IsRefundReservationPossible(this TransactionStorageItem transaction, int deviceId)
        {
            // Free when nobody holds it or this device holds it. Another device's lock can only be
            // taken over once it has expired.
            if (transaction.RefundingOnDevice != null && transaction.RefundingOnDevice != deviceId)
            {
                return IRefundReservationExpired(transaction);
            }
            return true;
        }
        
        /// <summary>
        /// Check if the transaction is locked for restore at the moment.
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public static bool IsRestoreReservationPossible(this TransactionStorageItem transaction, int deviceId)
        {
            // Same rule as refund: a restore lock held by another device blocks until its
            // expiration passes.
            if (transaction.RestoringOnDevice != null && transaction.RestoringOnDevice != deviceId)
            {
                return IsRestoreReservationExpired(transaction);
            }
            return true;
        }

        /// <summary>
        /// Check if the transaction is locked for refund, if it is locked, check if it the lock is expired or not.
        /// </summary>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public static bool IRefundReservationExpired(this TransactionStorageItem transaction)
        {
            // Checks the expiration only. With no expiration set this returns false, whether or
            // not a device holds the lock.
            return IsReservationExpired(transaction.RefundReservationExpiration);
        }
        
        /// <summary>
        /// Check if the transaction is locked for restore, if it is locked, check if it the lock is expired or not.
        /// </summary>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public static bool IsRestoreReservationExpired(this TransactionStorageItem transaction)
        {
            return IsReservationExpired(transaction.RestoreReservationExpiration);
        }

        private static bool IsReservationExpired(DateTime? date)
        {
            // Compared with UtcNow without kind conversion, so expirations must be UTC. Exactly at
            // the expiry instant the lock still holds.
            return (date != null && DateTime.UtcNow > date);
        }
    }
}
