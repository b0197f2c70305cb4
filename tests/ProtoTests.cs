/*
 * Round-trips CustomerSummary and EngagementEvent through their protobuf messages: each entity's
 * Proto is written to bytes, parsed with the generated parser and compared field by field. It also
 * checks how an event type name is taken from a class name.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
using lorlaVel.Entities;
using lorlaVel.Entities.Customers;
using lorlaVel.Entities.Engagement;
using Xunit;
using CustomerProto = lorlaVel.Entities.Customers.Protos.CustomerSummary;
using EventProto = lorlaVel.Entities.Engagement.Protos.EngagementEvent;

namespace Tests
{
    public class ProtoTests
    {
        /// <summary>
        /// Passing its own type makes the event type Checkout: the class name less its Event
        /// ending.
        /// </summary>
        class CheckoutEvent : EngagementEvent { public CheckoutEvent() : base(typeof(CheckoutEvent)) { } }

        [Fact]
        public void CustomerSummaryRoundTripsThroughItsMessage()
        {
            var customer = new CustomerSummary { Uid = Guid.NewGuid(), FirstName = "Ann", Phone1 = "555" };
            customer.CustomFields["Tier"] = "Gold";
            // A field named by a single space is dropped on the way out, so only Tier arrives.
            customer.CustomFields[" "] = 1;
            var back = CustomerProto.Parser.ParseFrom(customer.Proto.ToByteArray());
            // Uid travels as bytes and is rebuilt with the byte-array Guid constructor.
            Assert.Equal(customer.Uid, new Guid(back.Uid.ToByteArray()));
            Assert.Equal("Ann", back.FirstName);
            // LastName, never set, still arrives: present and empty.
            Assert.True(back.HasLastName);
            Assert.Equal("", back.LastName);
            Assert.Equal("Gold", back.Expandable.CustomFields["Tier"].StringValue);
            Assert.Single(back.Expandable.CustomFields);
            // Proto returns the same message each time it is read.
            Assert.Same(customer.Proto, customer.Proto);
            Assert.Same(LorlaVelTypesReflection.Descriptor.MessageTypes[0], ExpandableEntityBase.Descriptor);
        }

        [Fact]
        public void EngagementEventMapsCustomFieldsAndUnmatchedPropertiesThroughTheMessage()
        {
            var created = new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc);
            // RetryCount is a property of its own, so it does not come back among the custom
            // fields.
            var ev = new CheckoutEvent { Uid = Guid.NewGuid(), Created = created, RetryCount = 2 };
            ev.CustomFields["n"] = 12;
            ev.CustomFields["amount"] = 1.5m;
            ev.CustomFields["tags"] = new List<object> { "a", 2 };
            ev.CustomFields["nested"] = new Dictionary<string, object> { ["on"] = true };
            var back = new EngagementEvent(EventProto.Parser.ParseFrom(ev.Proto.ToByteArray()));
            Assert.Equal("Checkout", back.EventType);
            Assert.Equal(ev.Uid, back.Uid);
            Assert.Equal(created, back.Created);
            Assert.Equal(2, back.RetryCount);
            Assert.Equal(12, back.CustomFields["n"]);
            // The decimal 1.5 comes back as the double 1.5, while the int, the list and the nested
            // dictionary keep their types.
            Assert.Equal(1.5, back.CustomFields["amount"]);
            Assert.Equal(new List<object> { "a", 2 }, back.CustomFields["tags"]);
            Assert.Equal(true, ((Dictionary<string, object>)back.CustomFields["nested"])["on"]);
            Assert.False(back.CustomFields.ContainsKey("RetryCount"));
        }

        [Fact]
        public void EngagementEventTypeComesFromItsClassName()
        {
            Assert.Equal("Checkout", new CheckoutEvent().EventType);
            // A class name without the Event ending is taken whole.
            Assert.Equal("ProtoTests", EngagementEvent.GetEventTypeFromClass(typeof(ProtoTests)));
            // __SystemTick counts as a system event.
            Assert.True(new EngagementEvent("__SystemTick").IsSystemEvent());
        }
    }
}
