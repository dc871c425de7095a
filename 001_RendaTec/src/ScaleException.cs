/*
 * Exception type for scale errors that carries only a message.
 */
using System;

namespace RendaTec
{
    public class ScaleException : Exception
    {
        public ScaleException(string message) : base(message)
        {
        }
    }
}
