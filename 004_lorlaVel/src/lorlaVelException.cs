/*
 * Defines an application exception whose message can be a format string with arguments, optionally
 * wrapping an inner exception.
 */
using System;

namespace lorlaVel {

    public class lorlaVelException : ApplicationException {

        public lorlaVelException(string msg) : this(null, msg) {}

        public lorlaVelException(Exception innerException, string msg) : base(msg, innerException) {}

        /// <summary>
        /// Braces in msg are format placeholders here, so literal braces must be doubled or
        /// string.Format throws.
        /// </summary>
        public lorlaVelException(string msg, params object[] args) : this(string.Format(msg, args)) {}

        public lorlaVelException(Exception innerException, string msg, params object[] args) : this(innerException, string.Format(msg, args)) {}
    }

}
