namespace Lantetec.Domain.Services.Lanvato.Api
{
    // the error numbers that LanvatoApiService and LanvatoViewModel raise and test for
    public enum ErrorCode
    {
        UNKNOWN_ERROR,
        DEVICE_NOT_AUTHENTICATED,
        AUTHENTICATED_USER_IS_FORBIDDEN,
        REQUEST_CANCELLED_BY_USER,
        READER_ERROR
    }
}
