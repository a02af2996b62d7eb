/*
 * Plain exception subclass; its three constructors pass message and inner exception straight to
 * Exception.
 */
using System;

namespace TrackIS.SharedProperties
{
    class MessageException : Exception
    {
        public MessageException() : base() { }
        public MessageException(string message) : base(message) { }
        public MessageException(string message, System.Exception inner) : base(message, inner) { }
    }
}
