/*
 * Exception types derived from lorlaVelException for a missing batch, broken business rules,
 * missing or duplicate field data, exceeded quota and transient faults. Each offers overloads
 * taking a ready message, or a format string whose arguments go through string.Format, and
 * optionally an inner exception. The format overloads chain into the message ones.
 * ExceptionUtils.IsTransient treats TransientException and QuotaExceededException as retryable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using lorlaVel.Entities.ModelFramework;

namespace lorlaVel
{
    public class BatchNotFoundException : lorlaVelException
    {
	    public BatchNotFoundException(Exception innerException, string message) : base(innerException, message) { }
        /// <summary>
        /// A placeholder index beyond the supplied arguments makes string.Format throw
        /// FormatException while this exception is being built.
        /// </summary>
        public BatchNotFoundException(Exception innerException, string format, params object[] args) : this(innerException, string.Format(format, args)) { }
        public BatchNotFoundException(string message)  : this(null, message) { }
        public BatchNotFoundException(string format, params object[] args) : this(null, string.Format(format, args)) { }
    }

    public class BusinessRuleException : lorlaVelException
    {
        public IList<BusinessRule> BrokenRules { get; set; }

        /// <summary>
        /// Needs at least one rule: brokenRules[0] on an empty list throws
        /// ArgumentOutOfRangeException. The first rule's description goes in the message, and with
        /// two or more rules a note points to BrokenRules.
        /// </summary>
        public BusinessRuleException(IList<BusinessRule> brokenRules)
            : base("Business rule violation - {0}  {1}", brokenRules[0].RuleDescription, brokenRules.Count() > 1 ? "See BrokenRules list for more errors." : "")
        {
            BrokenRules = brokenRules;
        }

        /// <summary>
        /// BrokenRules stays null here. The rule object itself is passed as the format argument,
        /// not its description.
        /// </summary>
        public BusinessRuleException(BusinessRule brokenRule)
            : base("Business rule violation - {0}", brokenRule)
        {
        }

        public BusinessRuleException(IList<BusinessRule> brokenRules, string msg, params object[] args) : base(msg, args)
        {
            BrokenRules = brokenRules;
        }
    }

    public class MissingDataException : lorlaVelException
    {
        public string FieldCode { get; set; }

        public MissingDataException(string fieldCode, Exception innerException, string msg) : base(innerException, msg)
        {
            FieldCode = fieldCode;
        }

        public MissingDataException(string msg) : this(null, null, msg) { }
        /// <summary>
        /// A two-string call such as MissingDataException("Value {0}", "x") binds to this
        /// (fieldCode, msg) overload, not the params one, because C# prefers a non-params match.
        /// The text is then stored unformatted, with "Value {0}" as the field code.
        /// </summary>
        public MissingDataException(string fieldCode, string msg) : this(fieldCode, null, msg) { }
        public MissingDataException(string msg, params object[] args) : this(null, null, string.Format(msg, args)) { }
        public MissingDataException(string fieldCode, string msg, params object[] args) : this(fieldCode, null, string.Format(msg, args)) { }
    }

    public class QuotaExceededException : lorlaVelException
    {
	    public QuotaExceededException(Exception innerException, string message) : base(innerException, message) { }
        public QuotaExceededException(Exception innerException, string format, params object[] args) : this(innerException, string.Format(format, args)) { }
        public QuotaExceededException(string message) : this(null, message) { }
        public QuotaExceededException(string format, params object[] args) : this(null, string.Format(format, args)) { }
    }

    public class TransientException : lorlaVelException
    {
	    public TransientException(Exception innerException, string message) : base(innerException, message) { }
        public TransientException(Exception innerException, string format, params object[] args) : this(innerException, string.Format(format, args)) { }
        public TransientException(string message) : this(null, message) { }
        public TransientException(string format, params object[] args) : this(null, string.Format(format, args)) { }
    }

    public class UniquePropertyException : lorlaVelException
    {
        public string FieldCode { get; set; }

        public UniquePropertyException(string fieldCode, string msg) : base(msg)
        {
            FieldCode = fieldCode;
        }

        public UniquePropertyException(string fieldCode, Exception innerException, string msg) : base(innerException, msg)
        {
            FieldCode = fieldCode;
        }

        /// <summary>
        /// Same binding rule: a call with exactly two strings reaches the (fieldCode, msg)
        /// constructor, not this formatting one.
        /// </summary>
        public UniquePropertyException(string fieldCode, string msg, params object[] args) : this(fieldCode, string.Format(msg, args)) { }
        public UniquePropertyException(string fieldCode, Exception innerException, string msg, params object[] args) : this(fieldCode, innerException, string.Format(msg, args)) { }

    }

}
