/*
 * Formats an Entry's text against a mask in which 'X' marks a free character and every other
 * character is a literal. Setting Mask turns it into a map from index to literal. Each TextChanged
 * then trims overlong text or inserts missing literals, and writing Text back raises TextChanged
 * again until the text stops changing.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace App2.Common.Behaviors
{
    public class MaskedBehavior : Behavior<Entry>
    {
        private string _mask = "";
        /// <summary>
        /// Stays null until a non-empty Mask is set, and the handler does nothing while it is null.
        /// </summary>
        private IDictionary<int, char> _positions;

        public string Mask
        {
            get { return _mask; }
            set
            {
                _mask = value;
                SetPositions();
            }
        }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        private void SetPositions()
        {
            // A null or empty mask clears the map, which switches formatting off.
            if (string.IsNullOrEmpty(Mask))
            {
                _positions = null;
                return;
            }

            var positions = new Dictionary<int, char>();

            for (var i = 0; i < Mask.Length; i++)
            {
                // Example: mask "XX-XX" yields a map holding only 2 → '-'.
                if (Mask[i] != 'X')
                {
                    positions.Add(i, Mask[i]);
                }
            }
            _positions = positions;
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var entry = sender as Entry;
            var text = entry.Text;

            // The null check on _positions also keeps _mask.Length below from being read when Mask
            // was set to null.
            if (string.IsNullOrWhiteSpace(text) || _positions == null) return;

            // Drops one character per pass; the assignment re-raises TextChanged, so longer text
            // is shortened one character at a time.
            if (text.Length > _mask.Length)
            {
                entry.Text = text.Remove(text.Length - 1);
                return;
            }
            foreach (var position in _positions)
            {
                // Literals are placed only where the text already reaches. With mask "XX-XX",
                // "123" becomes "12-3", and "12345" becomes "12-345", which the next pass trims to
                // "12-34".
                if (text.Length >= position.Key + 1)
                {
                    var pc = position.Value.ToString();
                    if (text.Substring(position.Key, 1) != pc)
                    {
                        text = text.Insert(position.Key, pc);
                    }
                }
            }
            // Assigning only on change stops the re-raised TextChanged from looping once the text
            // is already formatted.
            if (entry.Text != text)
            {
                entry.Text = text;
            }
        }
    }
}
