namespace BriraLia.CalveBex
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A custom exception to define recording group plugin generic exceptions
    /// </summary>
    [Serializable]
    public class RecordingGroupException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RecordingGroupException" /> class.
        /// </summary>
        /// <param name="message">The exception message</param>
        public RecordingGroupException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordingGroupException" /> class.
        /// </summary>
        public RecordingGroupException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordingGroupException" /> class.
        /// </summary>
        /// <param name="message">The exception message</param>
        /// <param name="innerException">The inner exception</param>
        public RecordingGroupException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordingGroupException" /> class.
        /// </summary>
        /// <param name="info">The serialization info</param>
        /// <param name="context">The serialization content</param>
        protected RecordingGroupException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
