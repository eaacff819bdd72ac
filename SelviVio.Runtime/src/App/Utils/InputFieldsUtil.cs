/*
 * Parses numbers from input fields with a fallback value, and checks required form input. Each
 * failed check shows a message popup with one button. The checks trim only a local copy of the
 * text; TrimText is the one member that writes trimmed text back into the field.
 */
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using TMPro;
using UnityEngine.UI;
using System;
using System.Globalization;

namespace SelviVio.Runtime.App.Utils
{
    public static class InputFieldsUtil
    {
        private const int MinPassLength = 6;
        private const string ButtonId = "cmn.Ok";

        /// <summary>
        /// Empty, non-numeric or out-of-range text, such as "300" for a byte, returns defaultValue.
        /// The integer overloads parse with the current culture.
        /// </summary>
        public static byte Parse(TMP_InputField input, byte defaultValue)
        {
            return byte.TryParse(input.text, out var value)
              ? value
              : defaultValue;
        }

        public static float Parse(TMP_InputField input, float defaultValue)
        {
            // Invariant culture makes "1.5" parse on any device locale. NumberStyles.Float allows
            // no thousands separator, so "1,5" fails and returns defaultValue.
            return float.TryParse(input.text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
              ? value
              : defaultValue;
        }

        public static int Parse(TMP_InputField input, int defaultValue)
        {
            return int.TryParse(input.text, out var value)
              ? value
              : defaultValue;
        }

        public static short Parse(TMP_InputField input, short defaultValue)
        {
            return short.TryParse(input.text, out var value)
              ? value
              : defaultValue;
        }

        public static void TrimText(TMP_InputField inputField)
        {
            inputField.text = inputField.text.Trim();
        }

        public static bool ValidateChatName(TMP_InputField inputField)
        {
            const string messageId = "cht.EmptyChatName";

            return Validate(inputField, messageId);
        }

        public static bool ValidateEmail(TMP_InputField inputField)
        {
            const string messageId = "EmptyEmail";

            return Validate(inputField, messageId);
        }

        public static bool ValidateName(TMP_InputField inputField)
        {
            const string messageId = "cmn.RequiredName";

            return Validate(inputField, messageId);
        }

        public static bool ValidatePass(TMP_InputField inputField)
        {
            const string messageId = "EmptyPass";

            return Validate(inputField, messageId, MinPassLength);
        }

        public static bool ValidatePrivacyPolicy(Toggle toggle)
        {
            const string messageId = "EmptyPrivacyPolicy";

            return Validate(toggle, messageId);
        }

        /// <summary>
        /// Whitespace-only text fails, and surrounding spaces don't count toward minLength. With
        /// MinPassLength 6, " abc12 " trims to five characters and fails.
        /// </summary>
        private static bool Validate(TMP_InputField inputField, string messageId, int minLength = 1)
        {
            var text = inputField.text;

            text = text.Trim();

            if (text.Length < minLength)
            {
                Message.Show(messageId, ButtonId);

                return false;
            }

            return true;
        }

        /// <summary>
        /// An unchecked toggle shows the message and returns false.
        /// </summary>
        private static bool Validate(Toggle toggle, string messageId)
        {
            var valid = toggle.isOn;

            if (!valid)
            {
                Message.Show(messageId, ButtonId);
            }

            return valid;
        }
    }
}
