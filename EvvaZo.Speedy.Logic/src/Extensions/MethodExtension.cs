/*
 * Invokes a method through reflection and turns any exception it throws into a failed result of
 * the expected type instead of letting it propagate.
 */
using System;
using System.Reflection;
using EvvaZo.Speedy.Model.Results;

namespace EvvaZo.Speedy.Logic.Extensions
{
    internal static class MethodExtension
    {
        public static T TryInvoke<T>(this MethodBase method, object obj, params object[] parameters) where T : IResult
        {
            // A count mismatch is thrown here, before the try, so it is not turned into a failed
            // result.
            if (method.GetParameters().Length != parameters.Length)
            {
                throw new ArgumentException("The number of parameters passed does not match the declaration.");
            }

            try
            {
                return (T)method.Invoke(obj, parameters);
            }
            catch (Exception e)
            {
                // T must have a public parameterless constructor. GetBaseException unwraps the
                // TargetInvocationException that Invoke puts around the callee's exception.
                var failedResult = Activator.CreateInstance<T>();
                failedResult.IsFailure = true;
                failedResult.Message = e.GetBaseException().Message;
                return failedResult;
            }
        }
    }
}
