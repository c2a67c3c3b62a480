/*
 * Attaches each validator behaviour to a Xamarin.Forms Entry on the UI thread, sets the text, and
 * reads the validator's result and the content's error flag. The last test checks that validators
 * on an entry with no content still turn the text red.
 */
using App2.Common.Behaviors;
using LorvaVik.Headless;
using Termostat.ContentClasess;
using Xamarin.Forms;
using Xunit;

namespace LorvaVik.Tests
{
    public class ValidatorTests
    {
        public ValidatorTests() { _ = Phone.Screen; }

        /// <summary>Types the text into an entry bound to the content, as the Ext*Box controls do.</summary>
        static (bool valid, string error, bool hasError) Type<TContent, T>(TContent content, ContentValidator<TContent, T> validator, string text)
            where TContent : EXTContent<T>
        {
            return Host.Ui.Invoke(() =>
            {
                // Setting the content as BindingContext links the validator's result to
                // content.HasError; the last test leaves it out.
                var entry = new Entry { BindingContext = content };
                entry.Behaviors.Add(validator);
                // Setting Text triggers the behaviour's check, so the result can be read straight
                // after.
                entry.Text = text;
                return (validator.IsValid, validator.Error, content.HasError);
            });
        }

        [Theory]
        [InlineData("internet.beeline.ru", true)]
        [InlineData("inter#net", false)]
        public void CGAValidator_takes_letters_digits_and_dots_only(string text, bool valid)
        {
            var r = Type(new CGAContent("", "APN", 0), new CGAValidator(), text);
            Assert.Equal(valid, r.valid);
            Assert.Equal(!valid, r.hasError);
            Assert.Equal(valid ? "" : "Не корректный формат.", r.error);
        }

        [Theory]
        [InlineData("user@pass", true)]
        [InlineData("pa ss;", false)]
        public void CGPValidator_takes_the_same_characters(string text, bool valid)
        {
            var r = Type(new CGPContent("", "Имя", 1), new CGPValidator(), text);
            Assert.Equal(valid, r.valid);
            Assert.Equal(!valid, r.hasError);
        }

        [Fact]
        public void BARS_DescValidator_limits_the_length_to_127()
        {
            var content = new BARS_DescContent("", "Описание", 0);
            // The same content is used for both lengths: 127 characters pass, and 128 fail with
            // the length message.
            Assert.True(Type(content, new BARS_DescValidator(), new string('a', 127)).valid);
            var r = Type(content, new BARS_DescValidator(), new string('a', 128));
            Assert.False(r.valid);
            Assert.Equal("Должно быть меньше 127 символов.", r.error);
        }

        [Theory]
        [InlineData("2,5", true, 2.5f)]
        [InlineData("10,5", false, 1f)]
        [InlineData("2,", false, 1f)]
        public void FloatRangeValidator_checks_the_range_and_takes_the_comma_whatever_the_culture(string text, bool valid, float value)
        {
            // The range is 0 to 10 and the value starts at 1. A rejected text leaves the value at
            // 1, while "2,5" sets 2.5.
            var content = new FloatContent(1f, "Порог", 0f, 10f, 0);
            var r = Type(content, new FloatRangeValidator(), text);
            Assert.Equal(valid, r.valid);
            Assert.Equal(!valid, r.hasError);
            Assert.Equal(value, content.Value);
        }

        public static TheoryData<Behavior<Entry>> EntryValidators => new TheoryData<Behavior<Entry>>
        {
            new IDBARSValidator(), new IPValidator(), new PhoneValidator(), new RangeValidator(), new SMSAllertValidator(),
        };

        [Theory]
        [MemberData(nameof(EntryValidators))]
        public void A_validator_on_an_entry_without_its_content_only_repaints(Behavior<Entry> validator)
        {
            var color = Host.Ui.Invoke(() =>
            {
                var entry = new Entry();
                entry.Behaviors.Add(validator);
                // The entry's text must turn red after "1" is typed, even with no content bound.
                entry.Text = "1";
                return entry.TextColor;
            });
            Assert.Equal(Color.Red, color);
        }
    }
}
