/*
 * Maps the OnCalculate and OnApprove stages to fixed Guid identifiers and back, throwing
 * lorlaVelException for anything unmapped.
 */
using System;


namespace lorlaVel.Entities
{
    public class SourcePoint
    {
        public enum SourcePointType
        {
            OnCalculate = 0,
            OnApprove = 1
        }

        public static readonly Guid OnCalculateUid = new Guid("96559E95-D86A-4F45-966C-708A4C1A5B33");
        public static readonly Guid OnApproveUid = new Guid("2C4A4281-B149-4AC8-AD14-E7900FD07AD3");

        /// <summary>
        /// Any Uid other than the two constants, Guid.Empty included, throws instead of defaulting
        /// to OnCalculate.
        /// </summary>
        public static SourcePointType SourcePointTypeFromUid(Guid uid)
        {
            if (uid ==  OnCalculateUid) return SourcePointType.OnCalculate;
            if (uid == OnApproveUid) return SourcePointType.OnApprove;
            throw new lorlaVelException(string.Format("Unable to convert SourcePointUid: {0}", uid));
        }

        /// <summary>
        /// An undefined integer cast to SourcePointType reaches the default branch and throws.
        /// </summary>
        public static Guid SourcePointUidFromType(SourcePointType type)
        {
            switch (type)
            {
                case SourcePointType.OnCalculate: return OnCalculateUid;
                case SourcePointType.OnApprove: return OnApproveUid;
                default: throw new lorlaVelException(string.Format("Unable to convert SourcePoint Type: {0}", type));
            }
        }
    }
}
