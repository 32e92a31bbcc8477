/*
 * An exception type that passes a message, and optionally an inner exception, through to
 * ApplicationException.
 */
using System;

namespace NCalc
{
    public class EvaluationException : System.ApplicationException
    {
        public EvaluationException(string message)
            : base(message)
        { }

        public EvaluationException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
