/*
 * Exception for print failures carrying a State value, so callers can tell which printing error
 * occurred.
 */
using System;

using BSLabelPrinter;

namespace SimplePackingDesktop
{
	public class PrintException : Exception
	{
		public readonly State PrintState;

		public PrintException(State printState)
		{
			this.PrintState = printState;
		}

		public PrintException(State printState, string message) : base(message)
		{
			this.PrintState = printState;
		}
	}
}
