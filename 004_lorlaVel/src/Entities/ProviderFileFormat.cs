/*
 * File formats for provider exchanges, each with a ProviderFileFormat_ wire name that
 * Google.Protobuf uses for enum text when writing and reading JSON.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
    /// <summary>
    /// Members are declared out of numeric order: Csv is 0, so an unset field reads as CSV even
    /// though Excel is listed first, and Custom at 10 leaves 3 to 9 free. The wire name for Csv is
    /// spelled CSV, so text lookup must go through the attribute and not the member name.
    /// </summary>
    public enum ProviderFileFormat
    {
        /// <summary>Microsoft Excel Workbook (XLSX) -- This is the most common format for human-editable files, but can cause issues if ID's are
        /// formatted as numbers causing a loss of precision. Most systems will prefer CSV or XML by default.</summary>
        [OriginalName("ProviderFileFormat_Excel")]
        Excel = 2,

        /// <summary>Comma-Separated Values (CSV) -- Best support for ID fields since everything is treated as strings. This was once the dominant file transfer format but has fallen out of favor since most
        /// humans are no longer reliably able to edit them using a CSV stack. Many APIs prefer CSV for ease of process, precision, and uniformity.</summary>
        [OriginalName("ProviderFileFormat_CSV")]
        Csv = 0,

        /// <summary>Tab-Separated Value (TSV) -- A more human-friendly file format that used to be the dominant file transfer format, but has fallen out of favor since many humans can't really edit them reliably
        /// without conversion to an Excel Workbook. Can have many of the same issues with corrupting ID precision as the Excel Workbook.</summary>
        [OriginalName("ProviderFileFormat_Tab")]
        Tab = 1,

        /// <summary>An organization-specific format, either a modification of the above or something with a unique delimiter or other optional specifications.</summary>
        [OriginalName("ProviderFileFormat_Custom")]
        Custom = 10
    }
}
