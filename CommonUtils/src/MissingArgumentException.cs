using System;

namespace CommonUtils
{
    /// <summary>
    /// Defines an exception that is used when a required argument is missing.
    /// </summary>
    public class MissingArgumentException : Exception
    {
        /// <summary>
        /// Inherits Exception
        /// </summary>
        public MissingArgumentException()
            : base()
        {
        }

        /// <summary>
        /// Inherits Exception
        /// </summary>
        /// <param name="message"></param>
        public MissingArgumentException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Inherits Exception
        /// </summary>
        /// <param name="message"></param>
        /// <param name="inner"></param>
        public MissingArgumentException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
