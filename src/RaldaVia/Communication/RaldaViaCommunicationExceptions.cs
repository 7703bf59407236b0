/*
 * Declares two exception types that add no fields or behaviour of their own beyond Exception, so
 * only their type tells them apart when caught; each offers the usual constructors for an optional
 * message and inner exception.
 */
using System;

namespace RaldaVia.Communication
{
    [Serializable]
    public class ProcessingLoadException : Exception
    {
        public ProcessingLoadException() { }
        public ProcessingLoadException(string message) : base(message) { }
        public ProcessingLoadException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Rebuilds the exception from serialized data; with the Serializable attribute this lets
        /// it be deserialized.
        /// </summary>
        protected ProcessingLoadException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class DataObjectValidatingException : Exception
    {
        public DataObjectValidatingException() { }
        public DataObjectValidatingException(string message) : base(message) { }
        public DataObjectValidatingException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Same deserialization path as the first type.
        /// </summary>
        protected DataObjectValidatingException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
