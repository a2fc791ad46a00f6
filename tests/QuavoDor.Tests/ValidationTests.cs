/*
 * Unit tests that call the validation rules' Check directly, with no app or fixture. They also
 * test ValidatableObject, whose Validate runs its rules in the order they were added, and
 * EntryLengthValidatorBehavior on a bare Entry.
 */
using Xunit;

namespace QuavoDor.Tests
{
    /// <summary>
    /// The rules the booking, sign-in, personal information, TDM and training forms add to their
    /// fields, and the validatable value that runs them.
    /// </summary>
    public class ValidationTests
    {
        [Fact]
        public void RequiredRulesTreatDefaultsAndBlanksAsMissing()
        {
            // A default DateTime counts as missing, just as null does for a reference type.
            Assert.False(new IsNotNullRule<System.DateTime>().Check(default));
            Assert.False(new IsNotNullRule<LookupResponse>().Check(null));
            Assert.True(new IsNotNullRule<LookupResponse>().Check(new LookupResponse()));
            // Text made only of spaces counts as empty.
            Assert.False(new IsNotNullOrEmptyRule<string>().Check("  "));
            Assert.True(new IsNotNullOrEmptyRule<string>().Check("Ali"));
        }

        [Fact]
        public void FormatRulesAcceptTheirFormOnly()
        {
            Assert.True(new MobileNumberRule<string>().Check("966501234567"));
            // The local form starting with 05 fails; only the 9665 plus eight digits form passes.
            Assert.False(new MobileNumberRule<string>().Check("0501234567"));
            Assert.True(new NationalIDRule<string>().Check("1012345672"));
            // The same value fails as a National ID and passes as an Iqama, so the first digit is
            // what separates the two kinds.
            Assert.False(new NationalIDRule<string>().Check("2012345670"));
            Assert.True(new IqamaRule<string>().Check("2012345670"));
            Assert.False(new IqamaRule<string>().Check("201234567"));
            Assert.True(new GCCCitizenIDRule<string>().Check("123456789012"));
            Assert.False(new GCCCitizenIDRule<string>().Check("12AB"));
            Assert.True(new PassportRule<string>().Check("A1234567"));
            Assert.False(new PassportRule<string>().Check("A-12"));
            Assert.True(new EmailRule<string>().Check("ali@example.com"));
            Assert.False(new EmailRule<string>().Check("ali@example"));
            Assert.False(new MobileNumberRule<string>().Check(null));
        }

        [Fact]
        public void NumberRulesFailOnTextTheyCannotRead()
        {
            Assert.True(new IsNotZeroOrEmptyRule<string>().Check("12"));
            Assert.False(new IsNotZeroOrEmptyRule<string>().Check("0"));
            Assert.False(new IsNotZeroOrEmptyRule<string>().Check("two"));
            // Eleven nines fail just like "two", so a value too large to read counts as missing
            // and not as non-zero.
            Assert.False(new IsNotZeroOrEmptyRule<string>().Check("99999999999"));
            Assert.True(new NumbersOnlyRule<string>().Check("7"));
            Assert.False(new NumbersOnlyRule<string>().Check(null));
        }

        [Fact]
        public void SaudiIdNeedsTenDigitsFirstOneOrTwoAndTheLuhnCheckDigit()
        {
            var checker = new ValidatableObject<string>();
            // 1012345672 gives a Luhn sum of 30, a multiple of ten; with a last digit of 3 the sum
            // becomes 31 and the check fails.
            Assert.True(checker.IsValidSaudiID("1012345672"));
            Assert.True(checker.IsValidSaudiID("2012345670"));
            Assert.False(checker.IsValidSaudiID("1012345673"));
            // A valid length and check digit are not enough when the first digit is 3.
            Assert.False(checker.IsValidSaudiID("3012345678"));
            Assert.False(checker.IsValidSaudiID("101234567"));
            Assert.False(checker.IsValidSaudiID(null));
        }

        [Fact]
        public void ValidatableObjectShowsTheFirstBrokenRuleUntilTheValueIsValid()
        {
            var mobile = new ValidatableObject<string>();
            mobile.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "required" });
            mobile.Validations.Add(new MobileNumberRule<string> { ValidationMessage = "format" });
            var changed = new System.Collections.Generic.List<string>();
            mobile.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            // IsValid is true before the first Validate, so a fresh form shows no errors.
            Assert.True(mobile.IsValid);
            Assert.False(mobile.Validate());
            Assert.Equal("required", mobile.ErrorsSummary);

            mobile.Value = "9665";
            // "9665" passes the required rule, so the summary moves on to the second rule's
            // message.
            Assert.False(mobile.Validate());
            Assert.Equal("format", mobile.ErrorsSummary);

            mobile.Value = "966501234567";
            Assert.True(mobile.Validate());
            Assert.True(mobile.IsValid);
            // Once every rule passes, the summary is cleared to null and not left empty.
            Assert.Null(mobile.ErrorsSummary);
            Assert.Contains("IsValid", changed);
            Assert.Contains("ErrorsSummary", changed);
            Assert.Contains("Value", changed);
        }

        [Fact]
        public void LengthBehaviorCutsTheIdNumberToItsMaximum()
        {
            var entry = new Xamarin.Forms.Entry();
            entry.Behaviors.Add(new EntryLengthValidatorBehavior { MaxLength = 10 });
            entry.Text = "10123456729";
            // The eleventh digit is cut off, which leaves the first ten.
            Assert.Equal("1012345672", entry.Text);
        }
    }
}
