/*
 * Seven import actions numbered 0 to 6; None is 0, so an unset value means no action.
 */
namespace Lantetec.Domain.Data.Enums {
    public enum ImportActionEnum {
        None,
        Insert,
        Update,
        Delete,
        InsertBulk,
        UpdateBulk,
        DeleteBulk
    }
}
