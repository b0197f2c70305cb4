/*
 * Unit checks for value types and helpers: Date dropping the time of day, CreditCardExpiration
 * parsing and comparison, Weight conversion between pounds and kilograms, and EGiftCardValidator
 * rules with Standardize. It also covers the exceptions Guard throws and JSON round trips of
 * EntityChange and EntityChangeAck.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using lorlaVel;
using lorlaVel.Entities;
using lorlaVel.Utilities;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    public class Lib004Tests
    {
        [Fact]
        public void DateKeepsOnlyTheDayAndClampsMonths()
        {
            // Casting from DateTime drops the time of day, so the cast back yields midnight.
            var date = (Date)new DateTime(2024, 1, 31, 17, 45, 0);
            Assert.Equal(new DateTime(2024, 1, 31), (DateTime)date);
            // One month after the 31st clamps to the last day of the shorter next month, the 29th
            // here because the year is a leap year.
            Assert.Equal(new Date(2024, 2, 29), date.AddMonths(1));
            Assert.Equal("2024-01-31", date.ToString());
            Assert.True(new Date(2024, 1, 1).CompareTo(date) < 0);
            // Unparseable text gives null rather than an exception.
            Assert.Null("not a date".AsDate());
            Assert.Equal(new Date(2023, 7, 4), "2023-07-04".AsDate());
        }

        [Fact]
        public void CreditCardExpirationParsesMonthAndYearForms()
        {
            // Integer division floors the current year to its century (2031 / 100 * 100 = 2000),
            // and a two-digit year is added to that century.
            var century = DateTime.Today.Year / 100 * 100;
            var dec = CreditCardExpiration.Parse("12/25");
            Assert.Equal(century + 25, dec.Year);
            Assert.Equal(dec, CreditCardExpiration.Parse("12" + (century + 25)));
            // A DateTime on any day of that month maps to the same expiration, so the day is not
            // kept.
            Assert.Equal(dec, new CreditCardExpiration(new DateTime(century + 25, 12, 17)));
            // A DateTime on the 31st of the expiry month compares equal, so this comparison is by
            // month and year.
            Assert.Equal(0, dec.CompareTo(new DateTime(century + 25, 12, 31)));
            // AddMonths rolls December into January of the next year. ToShortString gives the
            // month and a two-digit year with no separator, as in "01" followed by "26".
            Assert.Equal("01" + (century + 26) % 100, dec.AddMonths(1).ToShortString());
            // Month 13 and a separator other than a slash both make TryParse return null. Parse of
            // a string that is too short throws ArgumentException instead.
            Assert.Null(CreditCardExpiration.TryParse("13/25"));
            Assert.Null(CreditCardExpiration.TryParse("12x25"));
            Assert.Throws<ArgumentException>(() => CreditCardExpiration.Parse("1"));
            // Comparing with a boxed int instead of a date throws ArgumentException.
            Assert.Throws<ArgumentException>(() => dec.CompareTo((object)1225));
            // A whitespace string converts implicitly to the default value, but an out-of-range
            // "99/99" makes the implicit conversion throw InvalidDataException.
            Assert.Equal(default(CreditCardExpiration), (CreditCardExpiration)" ");
            Assert.Throws<InvalidDataException>(() => { CreditCardExpiration bad = "99/99"; });
            Assert.Null(CreditCardExpiration.Undefined.NullOnUndefined());
        }

        [Fact]
        public void WeightConvertsAndComparesAcrossUnits()
        {
            // A Weight built with no unit acts as pounds and 1 kg counts as 2.2046 lb, so the sum
            // is 1 + 2.2046 = 3.2046 in pounds.
            var sum = new Weight(1m) + new Weight(1m, WeightUnit.Kilograms);
            Assert.Equal(3.2046m, sum.Value);
            Assert.Equal(WeightUnit.Pounds, sum.Unit);
            // Equality and hash codes work on the converted amount, so 10 kg and 22.046 lb are the
            // same weight.
            Assert.True(new Weight(10m, WeightUnit.Kilograms) == new Weight(22.046m));
            Assert.Equal(new Weight(10m, WeightUnit.Kilograms).GetHashCode(), new Weight(22.046m).GetHashCode());
            // Adding a null nullable Weight leaves the sum unchanged.
            Assert.Equal(sum, sum + (Weight?)null);
            // A WeightUnit value the conversion does not handle makes As throw
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => sum.As((WeightUnit)9));
        }

        /// <summary>
        /// The defaults form a card that passes every rule, so each call overrides only the field
        /// under test.
        /// </summary>
        private static EGiftCard Card(decimal amount = 25m, string name = "Ann Lee", string message = null, string email = "ann@example.com") =>
            new EGiftCard { Amount = amount, RecipientName = name, SenderName = "Bob", RecipientEmail = email, SenderEmail = "bob@example.com", Message = message };

        /// <summary>
        /// Only the rule descriptions are returned, so asserts compare plain strings; min is the
        /// optional minimum amount.
        /// </summary>
        private static string[] Rules(EGiftCard card, decimal? min = null) =>
            EGiftCardValidator.Validate(card, min).Select(r => r.RuleDescription).ToArray();

        [Fact]
        public void EGiftCardValidatorRejectsBadAmountsAndText()
        {
            // CRLF breaks and a zero-width joiner are accepted in a message, unlike in a recipient
            // name below.
            Assert.Empty(Rules(Card(message: "Happy\r\nbirthday\u200d!")));
            // A zero amount reports only the greater-than-zero rule, not the minimum rule as well.
            Assert.Equal(new[] { "Gift card amount must be greater than zero." }, Rules(Card(0m), 5m));
            Assert.Equal(new[] { "Gift card amount must be at least 5.00." }, Rules(Card(4m), 5m));
            // 10.005 breaks the two-decimal rule. Standardize rounds it to 10.01 and collapses the
            // padded, tab-separated name, after which no rule fails.
            var card = Card(10.005m, "  Ann\tLee ", email: " ANN@Example.com ");
            Assert.Contains("Gift card amount cannot have more than 2 decimal places.", Rules(card));
            EGiftCardValidator.Standardize(card);
            Assert.Equal(10.01m, card.Amount);
            Assert.Equal("Ann Lee", card.RecipientName);
            Assert.Empty(Rules(card));
            Assert.Contains("Recipient name cannot contain web addresses or email addresses.", Rules(Card(name: "visit shop.com")));
            Assert.Contains("Recipient name cannot contain line breaks or control characters.", Rules(Card(name: "Ann\nLee")));
            Assert.Contains("Recipient name cannot contain hidden or text-direction characters.", Rules(Card(name: "Ann\u200dLee")));
            // Fullwidth angle brackets count as '<' and '>', so look-alike characters are caught
            // too.
            Assert.Contains("Message cannot contain '<' or '>'.", Rules(Card(message: "\uff1cb\uff1e")));
            // A domain after the @ with no dot fails the email check.
            Assert.Contains("Recipient email is not a valid email address.", Rules(Card(email: "ann@localhost")));
            var options = new EGiftCardLineOptions { GiftCards = new List<EGiftCard> { Card(), null, Card(name: "") } };
            // List errors use 1-based positions: a null entry is reported as missing, and a card's
            // own messages are prefixed with its number.
            Assert.Equal(new[] { "eGift card 2 is missing.", "eGift card 3: Recipient name is required." },
                EGiftCardValidator.Validate(options).Select(r => r.RuleDescription));
            // Options with no gift cards give exactly one error.
            Assert.Single(EGiftCardValidator.Validate(new EGiftCardLineOptions()));
        }

        [Fact]
        public void GuardThrowsTheRightExceptionPerCheck()
        {
            Assert.Equal("id", Assert.Throws<ArgumentNullException>(() => Guard.NotNull(null, "id")).ParamName);
            Assert.IsType<ArgumentException>(Record.Exception(() => Guard.NotNullOrWhitespace(" \t", "s")));
            // Zero and negative values get different messages, and Guard accepts int and decimal
            // alike.
            Assert.StartsWith("Parameter 'n' cannot be zero.", Assert.Throws<ArgumentException>(() => Guard.NotZeroOrNegative(0, "n")).Message);
            Assert.StartsWith("Parameter 'n' cannot be negative.", Assert.Throws<ArgumentException>(() => Guard.NotZeroOrNegative(-5m, "n")).Message);
            Guard.LessThan(4, 5, "n");
            // LessThan passes for 4 < 5 but throws for equal values, and the custom message is
            // used when one is given.
            Assert.StartsWith("too big", Assert.Throws<ArgumentException>(() => Guard.LessThan(5m, 5m, "n", "too big")).Message);
            Assert.Throws<ArgumentException>(() => Guard.NotEmpty(Guid.Empty, "uid"));
        }

        private class Item : IEntity { public Guid Uid { get; set; } public string Code { get; set; } }

        [Fact]
        public void EntityChangeTravelsAsJsonAndAcksCarryStatus()
        {
            // EntityUid is never set, so it is still null after the JSON round trip while the
            // nested entity comes back intact.
            var change = new EntityChange<Item> { ExternalId = "X1", ChangeType = EntityChangeType.Upsert, Entity = new Item { Code = "C" } };
            var back = JsonConvert.DeserializeObject<EntityChange<Item>>(JsonConvert.SerializeObject(change));
            Assert.Equal(EntityChangeType.Upsert, back.ChangeType);
            Assert.Null(back.EntityUid);
            Assert.Equal("C", back.Entity.Code);
            // Status arrives as a number, and 3 reads back as ChangeStatus.Failed.
            var ack = JsonConvert.DeserializeObject<EntityChangeAck>("{\"ExternalId\":\"X1\",\"Status\":3,\"Error\":\"unknown category\"}");
            Assert.Equal(ChangeStatus.Failed, ack.Status);
        }
    }
}
