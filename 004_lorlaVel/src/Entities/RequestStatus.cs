/*
 * Lifecycle of a request from intake to outcome, with a RequestStatus_ wire name for each member.
 * Pending, Scheduled and OnHold are waiting states that differ in what they wait on: a dependency,
 * an activation date, or the unknown result of an earlier attempt. Completed, Canceled and Failed
 * are the outcomes.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
    /// <summary>
    /// Numeric order is not progress order. OnHold (3) is described as proceeding once a reply is
    /// known, so a request at 3 may still move on, and a test such as status &gt;= OnHold does not
    /// mean the request has finished. Only values 4 to 6 are described as outcomes, so checks for
    /// completion should name those members. Undefined, at zero, is what a request stored with
    /// partial information and no status reads as.
    /// </summary>
    public enum RequestStatus
    {
        /// <summary>
        /// Used when the status of the request has not yet been defined. This
        /// is generally used when API calls are made to add new requests eg 
        /// storing partial information while the order is being formulated.
        /// </summary>
        [OriginalName("RequestStatus_Undefined")]
        Undefined = 0,

        /// <summary>
        /// Request has been received but cannot be processed yet. This is
        /// typically used when actions can't be properly performed due to a
        /// dependency eg product availability must be validated before a transaction
        /// can be authorized.
        /// </summary>
        [OriginalName("RequestStatus_Pending")]
        Pending = 1,

        /// <summary>
        /// Request has been accepted, but will not be acted on immediately as
        /// the request or plugin has scheduled the request to occur at a later
        /// time. This might be used with saved orders with dated activations for
        /// example. Requests whose status is set to scheduled will not be published
        /// to the workflow process until the scheduled activation date is
        /// reached. In many respects the difference between pending and scheduled is whether 
        /// we 'last' or 1st' attempt is made to publish to the azure processing queue.
        /// </summary>
        [OriginalName("RequestStatus_Scheduled")]
        Scheduled = 2,

        /// <summary>
        /// Request has been necessarily suspended while waiting for a third
        /// party. This is used when it is unknown whether a previous request
        /// has been successfully processed because of a technical failure.
        /// Once the conditions needed to query a completed request are met the
        /// request will proceed if the reply is now known.
        /// </summary>
        [OriginalName("RequestStatus_OnHold")]
        OnHold = 3,

        /// <summary>
        /// Request has been completed successfully.
        /// </summary>
        [OriginalName("RequestStatus_Completed")]
        Completed = 4,

        /// <summary>
        /// Request has been canceled and will not proceed. This
        /// may happen from an external API call or a plugin computation.
        /// A request may be modified to canceled from a number of different
        /// states by different actors, but a canceled request cannot be
        /// replaced once the generation of a response has begun.
        /// </summary>
        [OriginalName("RequestStatus_Canceled")]
        Canceled = 5,

        /// <summary>
        /// Request was not successfully processed.
        /// </summary>
        [OriginalName("RequestStatus_Failed")]
        Failed = 6,
    }

}
