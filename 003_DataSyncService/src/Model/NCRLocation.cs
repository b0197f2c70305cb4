/*
 * Holds a location's LOC_ID and its description as two plain strings.
 */
namespace DataSyncService.Model
{
    public class NCRLocation
    {
        public string LOC_ID { get; set; }
        public string DESCR { get; set; }
    }
}
