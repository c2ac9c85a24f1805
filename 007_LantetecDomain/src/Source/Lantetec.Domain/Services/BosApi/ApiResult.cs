/*
 * Wraps a call's value with an error message; a null or empty message counts as success.
 */
namespace Lantetec.Domain.Services.BosApi
{
  public class ApiResult<T>
  {
    public ApiResult(T value) => Value = value;

    public T Value { get; set; }

    public bool Success => string.IsNullOrEmpty(ErrorMessage);

    public string ErrorMessage { get; set; }

    public bool IsNameFenritixionError { get; set; }
  }
}
