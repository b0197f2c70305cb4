/*
 * Tracks one ticket's submission state in the Submitted flag and FailureCount. Unless set, these
 * start at false and 0, and neither changes except by assignment.
 */
using System;

namespace DataSyncService.Model
{
	public class lorlaVelTransaction
	{
		public string DeviceCode { get; set; }

		public string StoreCode { get; set; }

		public string CounterpointDocId { get; set; }

		public string CounterpointTicketNumber { get; set; }

		/// <summary>
		/// Being a non-nullable DateTime, CounterpointTicketDate defaults to DateTime.MinValue when
		/// never assigned, and CartUid likewise defaults to Guid.Empty.
		/// </summary>
		public DateTime CounterpointTicketDate { get; set; }

		public Guid CartUid { get; set; }

		public string CustomerCode { get; set; }

		public bool Submitted { get; set; }

		public int FailureCount { get; set; }
	}
}
