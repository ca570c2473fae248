/*
 * Result types for service calls: a base with IsSuccess, IsFailure and Message, and generic
 * subclasses that carry one or two values on success. Each factory sets exactly one flag. Failure
 * is declared only on the base, so calling it through a generic type still yields a plain
 * ServiceResult with no value slots.
 */
namespace EvvaZo.Speedy.Model.Results
{
    /// <summary>
    /// Outcome of a service call without a value. A new instance has neither flag set.
    /// </summary>
    public class ServiceResult : IResult
    {
        public bool IsSuccess { get; set; }

        public bool IsFailure { get; set; }

        public string Message { get; set; }

        public static ServiceResult Success() => new ServiceResult { IsSuccess = true };

        public static ServiceResult Failure(string message) => new ServiceResult { IsFailure = true, Message = message };
    }

    public class ServiceResult<T> : ServiceResult
    {
        public T Value { get; set; }

        public static ServiceResult<T> Success(T value) => new ServiceResult<T> { IsSuccess = true, Value = value };
    }

    public class ServiceResult<T1, T2> : ServiceResult
    {
        public T1 Value1 { get; set; }

        public T2 Value2 { get; set; }

        public static ServiceResult<T1, T2> Success(T1 value1, T2 value2) => new ServiceResult<T1, T2> { IsSuccess = true, Value1 = value1, Value2 = value2 };
    }
}
