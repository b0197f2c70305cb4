/*
 * Describes eGift card purchase lines and offers two separate passes over them. Standardize
 * rewrites display fields in place: it rounds the amount, tidies names and the message, and trims
 * and lowercases emails. Validate only reads, returning BusinessRule messages, with an empty list
 * meaning the card is acceptable. Neither pass calls the other, so callers choose the order;
 * standardizing first lets rounding and whitespace cleanup settle values that validation would
 * otherwise reject. Text checks run on FormKC-normalized copies and share one guard against angle
 * brackets, control characters, invisible or direction-changing characters and anything shaped
 * like a link or email address.
 */
using lorlaVel.Entities.ModelFramework;
using lorlaVel.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;

namespace lorlaVel.Entities
{
    public class EGiftCard
    {
        public string ImageUrl { get; set; }
        public decimal Amount { get; set; }
        public string RecipientName { get; set; }
        public string RecipientEmail { get; set; }
        public string Message { get; set; }
        public string SenderName { get; set; }
        public string SenderEmail { get; set; }
        public Date SendDate { get; set; }
    }

    public class EGiftCardLineOptions
    {
        public IList<EGiftCard> GiftCards { get; set; }
        public string SnippetProfileCode { get; set; }
    }

    public static class EGiftCardValidator
    {
        /// <summary>
        /// Limits are compared with the value as given, before normalization or trimming.
        /// </summary>
        public const int MaxNameLength = 50;
        public const int MaxEmailLength = 100;
        public const int MaxMessageLength = 1000;

        //--------------------------------------------------------------------------------------

        // Common link-producing suffixes used to avoid punctuation like "example.c.om" bypassing the URL guard.
        private const string CountryTlds = "a[cdefgilmnoqrstuwxz]|b[abdefghijmnorstvwyz]|c[acdfghiklmnoruvwxyz]|d[ejkmoz]|e[cegrstu]|f[ijkmor]|g[abdefghilmnpqrstuwy]|h[kmnrtu]|i[delmnoqrst]|j[emop]|k[eghimnprwyz]|l[abcikrstuvy]|m[acdeghklmnopqrstuvwxyz]|n[acefgilopruz]|om|p[aefghklmnrstwy]|qa|r[eosuw]|s[abcdeghijklmnortuvxyz]|t[cdfghjklmnortvwz]|u[agksyz]|v[aceginu]|w[fs]|y[et]|z[amw]";
        private const string CommonTlds = "biz|com|edu|gov|net|org|pro|web|xxx|aero|asia|coop|info|museum|name|shop|app|dev|xyz|top|online|site|store|club|live|link|click|gift|gifts|card|cards|email|support|help";

        private static readonly Regex Whitespace = new Regex(@"\s+", RegexOptions.Compiled);
        private static readonly Regex EmailFormat = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.Compiled);
        /// <summary>
        /// Flags a scheme followed by ://, a mailto:, javascript:, data: or vbscript: prefix, a www
        /// label, anything shaped like an email, or dot-separated labels ending in a listed
        /// top-level domain. So "visit shop.com" and "x.gift" are rejected, while a bare word is
        /// not.
        /// </summary>
        private static readonly Regex LinkText = new Regex(@"[a-z][a-z0-9+.\-]*://|\b(?:mailto|javascript|data|vbscript):|\bwww\d{0,3}\." +
            @"|[^\s@]+@[^\s@]+\.[a-z]{2,}" +
            @"|\b(?:[\p{L}\p{N}](?:[\p{L}\p{N}\-]{0,61}[\p{L}\p{N}])?\.)+(?:" + CommonTlds + "|" + CountryTlds + @")\b",
                RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        //--------------------------------------------------------------------------------------

        // Applies display formatting only. Callers own when this changes cart state.
        public static void Standardize(EGiftCardLineOptions options)
        {
            // Null options, a null list and null entries are all skipped silently, unlike the
            // single-card overload, which guards its argument.
            if (options?.GiftCards == null) return;
            foreach (var card in options.GiftCards.Where(c => c != null)) Standardize(card);
        }

        // Standard formatting for eGift card display fields.
        public static void Standardize(EGiftCard card)
        {
            Guard.NotNull(card, "card");
            // Rounds half away from zero, so 10.005 becomes 10.01. Validate uses Math.Round's
            // default banker's rounding only to detect extra decimals (10.005 rounds to 10.00
            // there and is flagged), so a standardized amount always passes that check.
            card.Amount = Math.Round(card.Amount, 2, MidpointRounding.AwayFromZero);
            card.RecipientName = StandardizeName(card.RecipientName);
            card.SenderName = StandardizeName(card.SenderName);
            card.RecipientEmail = StandardizeEmail(card.RecipientEmail);
            card.SenderEmail = StandardizeEmail(card.SenderEmail);
            card.Message = StandardizeMessage(card.Message);
        }

        //--------------------------------------------------------------------------------------

        public static IList<BusinessRule> Validate(EGiftCardLineOptions options, decimal? minValue = null, decimal? maxValue = null)
        {
            // A null or empty list yields this single rule, and no per-card checks run.
            if (options?.GiftCards == null || options.GiftCards.Count == 0)
            {
                return new List<BusinessRule> { new BusinessRule("At least one eGift card is required.") };
            }

            var brokenRules = new List<BusinessRule>();
            for (var i = 0; i < options.GiftCards.Count; i++)
            {
                var card = options.GiftCards[i];
                if (card == null)
                {
                    // Card numbers in messages are 1-based: the first entry is card 1.
                    brokenRules.Add(new BusinessRule(string.Format("eGift card {0} is missing.", i + 1)));
                    continue;
                }

                // Prefix messages only when there are multiple cards to avoid ambiguity
                var prefix = options.GiftCards.Count > 1 ? string.Format("eGift card {0}: ", i + 1) : string.Empty;
                // Each card's rules are rebuilt with the prefix prepended, keeping only
                // RuleDescription from the originals.
                brokenRules.AddRange(Validate(card, minValue, maxValue).Select(r => new BusinessRule(prefix + r.RuleDescription)));
            }

            return brokenRules;
        }

        //--------------------------------------------------------------------------------------

        // Validate without applying formatting or changing stored values.
        public static IList<BusinessRule> Validate(EGiftCard card, decimal? minValue = null, decimal? maxValue = null)
        {
            Guard.NotNull(card, "card");
            // The amount checks form one else-if chain, so at most one amount rule is reported, in
            // this order: not positive, more than two decimals, below minValue, above maxValue.
            // For example, an amount of 0 reports only the zero rule even when minValue is 5.
            var brokenRules = new List<BusinessRule>();

            // Amounts must be positive and within limits
            if (card.Amount <= 0) brokenRules.Add(new BusinessRule("Gift card amount must be greater than zero."));
            else if (card.Amount != Math.Round(card.Amount, 2))
                brokenRules.Add(new BusinessRule("Gift card amount cannot have more than 2 decimal places."));
            else if (minValue.HasValue && card.Amount < minValue.Value)
                brokenRules.Add(new BusinessRule(string.Format("Gift card amount must be at least {0:0.00}.", minValue.Value)));
            else if (maxValue.HasValue && card.Amount > maxValue.Value)
                brokenRules.Add(new BusinessRule(string.Format("Gift card amount cannot be more than {0:0.00}.", maxValue.Value)));

            // Required fields have "required" checks; names and the message also use the shared hidden/link text guard.
            ValidateText(brokenRules, "Recipient name", card.RecipientName, MaxNameLength, true, false);
            ValidateText(brokenRules, "Sender name", card.SenderName, MaxNameLength, true, false);
            // The message is optional, may contain line breaks and may keep zero-width joiners,
            // unlike the required single-line names.
            ValidateText(brokenRules, "Message", card.Message, MaxMessageLength, false, true);

            ValidateEmail(brokenRules, "Recipient email", card.RecipientEmail);
            ValidateEmail(brokenRules, "Sender email", card.SenderEmail);
            return brokenRules;
        }

        //--------------------------------------------------------------------------------------

        // Shared guard for text shown to both the sender and recipient.
        // Keep this small and rejection-only: customer text appears in HTML, PDFs, emails, and logs.
        private static void ValidateText(List<BusinessRule> brokenRules, string label, string value, int maxLength, bool required, bool multiline)
        {
            // Blank text stops here, so the later checks never see null; an optional blank field
            // adds no rule.
            if (string.IsNullOrWhiteSpace(value))
            {
                if (required) brokenRules.Add(new BusinessRule(label + " is required."));
                return;
            }
            // Length does not end the checks, so one value can add several rules.
            if (value.Length > maxLength) brokenRules.Add(new BusinessRule(string.Format("{0} cannot be longer than {1} characters.", label, maxLength)));

            // Normalize compatibility forms before scanning so hidden characters are judged by their final meaning.
            var normalized = value.Normalize(NormalizationForm.FormKC);
            // FormKC folds compatibility forms such as fullwidth angle brackets into '<' and '>',
            // so those are caught here too.
            if (normalized.IndexOfAny(new[] {'<', '>'}) >= 0)
                brokenRules.Add(new BusinessRule(label + " cannot contain '<' or '>'."));
            // Tabs are always allowed, and CR and LF only when multiline. A name containing a line
            // break is reported; a message containing one is not.
            if (normalized.Any(c => char.IsControl(c) && c != '\t' && (!multiline || (c != '\n' && c != '\r'))))
                brokenRules.Add(new BusinessRule(multiline ? label + " cannot contain control characters." : label + " cannot contain line breaks or control characters."));
            // Checked separately because these are format characters, which char.IsControl does
            // not report.
            if (normalized.Any(c => IsHiddenCharacter(c, multiline)))
                brokenRules.Add(new BusinessRule(label + " cannot contain hidden or text-direction characters."));
            // Runs on the normalized text, so a domain spelled with fullwidth letters or dots is
            // folded to ASCII before matching.
            if (LinkText.IsMatch(normalized))
                brokenRules.Add(new BusinessRule(label + " cannot contain web addresses or email addresses."));
        }

        //--------------------------------------------------------------------------------------

        // Email shape checks, which also reject embedded markup, control and hidden characters.
        private static void ValidateEmail(List<BusinessRule> brokenRules, string label, string value)
        {
            // Reports at most one rule per email, checked in this order: blank, too long, then any
            // shape or character problem, which is reported as not valid.
            if (string.IsNullOrWhiteSpace(value)) brokenRules.Add(new BusinessRule(label + " is required."));
            else if (value.Length > MaxEmailLength) brokenRules.Add(new BusinessRule(string.Format("{0} cannot be longer than {1} characters.", label, MaxEmailLength)));
            else if (!EmailFormat.IsMatch(value) || value.IndexOfAny(new[] { '<', '>', '"' }) >= 0 || value.Any(c => char.IsControl(c) || IsHiddenCharacter(c, false)))
                brokenRules.Add(new BusinessRule(label + " is not a valid email address."));
        }

        //--------------------------------------------------------------------------------------

        // These cover the concrete user-facing distortion cases we care about without resorting to broad Unicode category bans.
        private static bool IsHiddenCharacter(char c, bool allowJoiners)
        {
            // Zero-width space, bidirectional embedding and override marks (U+202A to U+202E),
            // bidirectional isolates (U+2066 to U+2069) and the byte order mark can hide text or
            // reorder how it displays, so they are always rejected.
            if (c == '\u200b' || (c >= '\u202a' && c <= '\u202e') || (c >= '\u2066' && c <= '\u2069') || c == '\ufeff') return true;
            // Zero-width non-joiner and joiner are rejected only when joiners are not allowed,
            // which is the case for names and emails.
            return !allowJoiners && (c == '\u200c' || c == '\u200d');
        }

        //--------------------------------------------------------------------------------------

        // Stored names should be readable in customer-facing copy but remain one short line.
        private static string StandardizeName(string value)
        {
            if (value == null) return null;
            // After normalization, tabs and line feeds become spaces and other controls, CR
            // included, are dropped. The whitespace collapse then turns "  Ann\tLee " into "Ann
            // Lee".
            var cleaned = RemoveControlCharacters(value.Normalize(NormalizationForm.FormKC), false);
            return Whitespace.Replace(cleaned, " ").Trim();
        }

        // Preserve intentional paragraphs while still making multiline text safe to place in templates.
        private static string StandardizeMessage(string value)
        {
            if (value == null) return null;
            // CRLF and a lone CR both become LF first, because RemoveControlCharacters keeps only
            // LF and would otherwise drop a lone CR and join the two lines.
            var normalized = value.Normalize(NormalizationForm.FormKC).Replace("\r\n", "\n").Replace('\r', '\n');
            var cleaned = RemoveControlCharacters(normalized, true);
            // Only the ends are trimmed; spaces and blank lines inside the message are kept.
            return cleaned.Trim();
        }

        private static string StandardizeEmail(string value)
        {
            return value == null ? null : value.Trim().ToLowerInvariant();
        }

        // Keep line breaks only when callers ask (for messages). Tabs and other line breaks become spaces; other controls are dropped.
        private static string RemoveControlCharacters(string value, bool keepNewLines)
        {
            // Zero-width and direction characters are format characters, not controls, so they
            // pass through unchanged and are left for Validate to reject.
            var sb = new System.Text.StringBuilder(value.Length);
            foreach (var c in value)
            {
                if (c == '\n' && keepNewLines)
                    sb.Append(c);
                else if (c == '\t' || c == '\n')
                    sb.Append(' ');
                else if (!char.IsControl(c))
                    sb.Append(c);
            }
            return sb.ToString();
        }
        //--------------------------------------------------------------------------------------
    }
}
