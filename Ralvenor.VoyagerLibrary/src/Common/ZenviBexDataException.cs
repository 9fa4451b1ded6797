namespace Ralvenor.VoyagerLibrary.Core.Data.Common
{
    using System;

    /// <summary>
    /// Informs about an ADO.NET data exception.
    /// </summary>
    [Serializable]
    public class ZenviBexDataException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ZenviBexDataException"/> class.
        /// </summary>
        public ZenviBexDataException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZenviBexDataException"/> class.
        /// </summary>
        /// <param name="message">An error message.</param>
        public ZenviBexDataException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZenviBexDataException"/> class.
        /// </summary>
        /// <param name="message">
        /// The error message.
        /// </param>
        /// <param name="inner">
        /// The inner exception.
        /// </param>
        public ZenviBexDataException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
