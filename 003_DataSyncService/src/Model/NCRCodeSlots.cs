/*
 * A code row from either family, carrying its description, per-slot flags and the change or delete
 * position used for paging.
 */
namespace DataSyncService.Model
{
    /// <summary>
    /// An attribute/profile code with its slot flags.  IM_ATTR_COD and
    /// IM_ITEM_PROF_COD each hold a row per code with up to six VAL_# slot
    /// flags; FIELD_PREFIX tells which family the code came from.
    /// </summary>
    public class NCRCodeSlots
    {
        /// <summary>
        /// 'Attribute' or 'ProfileCode', matching the lorlaVel product field codes.
        /// </summary>
        public string FIELD_PREFIX { get; set; }
        public string COD { get; set; }
        public string DESCR { get; set; }
        /// <summary>
        /// One flag per slot, six for attributes and five for profile codes; 'Y' in any case marks
        /// membership.
        /// </summary>
        public string[] VAL { get; set; }
        /// <summary>
        /// The row version as uppercase hex without dashes.
        /// </summary>
        public string ROW_TS { get; set; }
        public string DELETE_DT { get; set; }
    }
}
