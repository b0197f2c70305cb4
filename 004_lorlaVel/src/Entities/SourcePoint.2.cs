using System;
using System.Linq;

namespace lorlaVel.Entities
{
    /// <summary>
    /// Maps calculation stages to their fixed database Guids and back.
    /// </summary>
    public class SourcePoint
    {
        /// <summary>
        /// Uid for the OnCalculate Source-Point
        /// </summary>
        public static readonly Guid OnCalculateUid = new Guid("96559E95-D86A-4F45-966C-708A4C1A5B33");

        /// <summary>
        /// Uid for the OnApprove Source-Point
        /// </summary>
        public static readonly Guid OnApproveUid = new Guid("2C4A4281-B149-4AC8-AD14-E7900FD07AD3");

        /// <summary>
        /// Concise sugar-coated SourcePoint Types
        /// </summary>
        public enum SourcePointType
        {
            OnCalculate,
            OnApprove
        }

        /// <summary>
        /// Convert a Guid from the SourcePoint database table into our enumerated SourcePointType
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public static SourcePointType SourcePointTypeFromUid(Guid uid)
        {
            if (uid == OnCalculateUid)
                return SourcePointType.OnCalculate;
            else if (uid == OnApproveUid)
                return SourcePointType.OnApprove;
            else
                throw new lorlaVelException($"Unable to convert SourcePointUid: {uid}");
        }

        /// <summary>
        /// Convert from our SourcePointType enum into a Guid that matches the corresponding
        /// records in the SourcePoint database table
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Guid SourcePointUidFromType(SourcePointType type)
        {
            switch (type)
            {
                case SourcePointType.OnCalculate:
                    return OnCalculateUid;
                case SourcePointType.OnApprove:
                    return OnApproveUid;
                default:
                    throw new lorlaVelException($"Unable to convert SourcePoint Type: {type}");
            }
        }
    }
}
