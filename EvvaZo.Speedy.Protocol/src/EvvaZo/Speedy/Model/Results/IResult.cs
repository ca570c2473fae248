/*
 * Declares the success flag, failure flag and message that every result object exposes.
 */
namespace EvvaZo.Speedy.Model.Results
{
    public interface IResult
    {
        bool IsSuccess { get; set; }

        bool IsFailure { get; set; }

        string Message { get; set; }
    }
}
