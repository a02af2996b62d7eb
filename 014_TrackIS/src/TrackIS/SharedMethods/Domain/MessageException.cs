/*
 * Exception type for messages that adds no members beyond the three standard Exception
 * constructors.
 */
using System;

namespace TrackIS.SharedMethods.Domain
{
    public class MessageException : Exception
    {

        public MessageException() { }

        public MessageException(string message) : base(message)
        { }

        public MessageException(string message, Exception inner) : base(message, inner)
        { }
    }
}
