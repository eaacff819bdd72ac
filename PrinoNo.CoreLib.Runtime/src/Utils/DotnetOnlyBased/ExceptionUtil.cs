/*
 * Returns the exception reached by following InnerException at most maxDepth times.
 */
using System;

namespace PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased
{
    public static class ExceptionUtil
    {
        /// <summary>
        /// Called as ex.GetBaseException(), C# binds to the AggregateException instance method.
        /// This method runs when maxDepth is passed or when it is called through ExceptionUtil. For
        /// A with inner B with inner C, maxDepth 1 gives B and maxDepth 10 gives C.
        /// </summary>
        public static Exception GetBaseException(this AggregateException exception, int maxDepth = 10)
        {
            Exception inner = exception;
			
            for (int i = 0; i < maxDepth; i++)
            {
                if (inner?.InnerException == null)
                    break;
				
                inner = inner.InnerException;
            }

            return inner;
        }
    }
}
