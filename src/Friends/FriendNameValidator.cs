using System.Text.RegularExpressions;

namespace NORDERIA.Friends
{
    /// <summary>
    /// Aplica las reglas de validación de nombres de amigo y expone el código de error
    /// más concreto cuando un nombre no es válido.
    /// </summary>
    public static class FriendNameValidator
    {
        public enum ValidationCode
        {
            Ok,
            Empty,
            TooLong,
            ForbiddenChars,
        }

        public const int MinLength = 1;
        public const int MaxLength = 15;

        /// <summary>
        /// This rejects slash, backslash, colon, double quote and control characters U+0000 to
        /// U+001F.
        /// </summary>
        private static readonly Regex ForbiddenChars = new Regex(@"[/\\:""\x00-\x1F]");

        /// <summary>
        /// Trimea, mide longitud y comprueba caracteres prohibidos.
        /// Devuelve el código concreto y el nombre normalizado (solo trim, sin normalizaciones adicionales).
        /// </summary>
        public static ValidationCode Validate(string rawName, out string trimmedName)
        {
            // Null is treated as empty; the trimmed value is returned even when validation fails.
            trimmedName = (rawName ?? string.Empty).Trim();

            // The checks run in this order, so an overlong name containing a forbidden character
            // reports TooLong. Length counts UTF-16 units, so a name with emoji can exceed 15
            // characters sooner than it looks.
            if (trimmedName.Length < MinLength) return ValidationCode.Empty;
            if (trimmedName.Length > MaxLength) return ValidationCode.TooLong;
            if (ForbiddenChars.IsMatch(trimmedName)) return ValidationCode.ForbiddenChars;

            return ValidationCode.Ok;
        }

        /// <summary>
        /// Compara dos nombres tras trimearlos; case-insensitive ordinal.
        /// </summary>
        public static bool NamesAreEqual(string a, string b)
        {
            // Null never equals anything, not even another null.
            if (a == null || b == null) return false;

            return string.Equals(a.Trim(), b.Trim(), System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
