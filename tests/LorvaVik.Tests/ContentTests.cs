/*
 * Checks three of the value classes directly. Each one is built and read inside Host.Ui.Invoke so
 * that the work runs on the UI thread. The tests cover edits surviving the history calls, a copied
 * BoolContent toggling and reporting its value, and number contents built without limits accepting
 * any number.
 */
using LorvaVik.Headless;
using Termostat.ContentClasess;
using Xunit;

namespace LorvaVik.Tests
{
    /// <summary>The value classes the section fields rest on.</summary>
    public class ContentTests
    {
        /// <summary>
        /// Touching Phone.Screen starts the shared host first, so Host.Ui exists before any test
        /// body invokes on it.
        /// </summary>
        public ContentTests() { _ = Phone.Screen; }

        [Fact]
        public void An_edited_value_survives_Unchanged_and_TruncateHistory()
        {
            var value = Host.Ui.Invoke(() =>
            {
                var content = new EXTContent<int>();
                content.ResetTo(3);
                content.Value = 5;
                content.Unchanged();
                content.Value = 7;
                content.TruncateHistory();
                return content.Value;
            });
            Assert.Equal(7, value);
        }

        [Fact]
        public void A_copy_flips_on_a_tap_and_describes_its_own_value()
        {
            var (value, message) = Host.Ui.Invoke(() =>
            {
                // The copy is built from a second BoolContent that starts false, so one tap must
                // turn the copy's value true.
                var copy = new BoolContent(new BoolContent(false, "SMS", "Выкл", "Вкл", "", 1));
                copy.TapCommand.Execute(null);
                return (copy.Value, copy.msgonCH.TrimEnd());
            });
            Assert.True(value);
            Assert.EndsWith("= вкл.", message);
        }

        [Fact]
        public void Values_made_without_limits_take_any_number()
        {
            bool[] errors = new bool[1], changes = new bool[1];
            var valid = Host.Ui.Invoke(() => new[]
            {
                new IntContent(5, 3, "int", 0) { StrValue = "42" }.isValid(),
                new IntContent(5, 3, "int", "", 0) { StrValue = "42" }.isValid(),
                new FloatContent(5f, 3f, "float", ref errors, ref changes, 0) { StrValue = "42" }.isValid(),
            });
            Assert.Equal(new[] { true, true, true }, valid);
        }
    }
}
