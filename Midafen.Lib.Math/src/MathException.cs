/*
 * Exception that carries the integer error code a native calculation returned, and appends that
 * error's name to the message.
 */
using System;
using System.Runtime.Serialization;

namespace Midafen.Lib.Math
{
	[Serializable]
	public class MathException : Exception
	{
		public int error = 0;

		private MathException() { }

		public MathException(string message, string name, int error)
			: base(message + " (error = " + name + ")")
		{
			this.error = error;
		}

		protected MathException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
