/*
 * Wraps a result of type T with Success, ErrorMessage and ErrorType; nothing here links Success to
 * the other fields.
 */
using track.domain.Enums;

namespace track.application.Dtos.Helpers
{
    public class ResultDto<T>
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
        public T Data { get; set; }
        public ErrorType ErrorType { get; set; }
    }
}
