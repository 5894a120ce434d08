using System.Globalization;
using System.Text;
using UnityEngine;

namespace NORDERIA.Friends
{
    /// <summary>
    /// Genera IDs estables para amigos: slug derivado del displayName normalizado + sufijo
    /// hexadecimal de 4 dígitos para reducir colisiones sin depender de enumeración.
    /// </summary>
    public static class FriendIdGenerator
    {
        /// <summary>
        /// Slugs are cut to 12 characters, so with the underscore and 4 hex digits an id is at most
        /// 17 characters long.
        /// </summary>
        private const int MaxSlugLength = 12;
        private const int SuffixLength = 4;

        /// <summary>
        /// Genera un friendId estable a partir del nombre mostrado.
        /// Si el nombre queda vacío tras limpieza, devuelve solo el sufijo hex.
        /// </summary>
        public static string Generate(string displayName)
        {
            // The suffix is random, so the same name gives a different id on each call; the id is
            // not recomputed from later renames.
            var slug = BuildSlug(displayName);
            var suffix = BuildHexSuffix(SuffixLength);

            // A name with no letters or digits, such as "---", yields only the suffix, for example
            // "3f0a".
            return string.IsNullOrEmpty(slug) ? suffix : slug + "_" + suffix;
        }

        /// <summary>
        /// Normaliza, baja a minúsculas, quita caracteres que no sean letra o dígito, convierte espacios
        /// y guiones en underscore, colapsa underscores repetidos y recorta a MaxSlugLength.
        /// </summary>
        private static string BuildSlug(string displayName)
        {
            if (string.IsNullOrWhiteSpace(displayName)) return string.Empty;

            // FormD splits accented letters into a base letter plus a combining mark, so "José"
            // becomes "j","o","s","e" plus an accent that is then dropped.
            var normalized = displayName.Normalize(NormalizationForm.FormD);
            var sb = new StringBuilder(normalized.Length);

            foreach (var ch in normalized)
            {
                var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(ch);

                // Descarta marcas combinantes (acentos descompuestos por FormD).
                if (unicodeCategory == UnicodeCategory.NonSpacingMark) continue;

                // Any other symbol, such as "!" or ".", is dropped outright rather than turned
                // into an underscore.
                if (char.IsLetterOrDigit(ch))
                {
                    sb.Append(char.ToLowerInvariant(ch));
                }
                else if (char.IsWhiteSpace(ch) || ch == '_' || ch == '-')
                {
                    sb.Append('_');
                }
            }

            // Collapse runs before Trim, and truncation runs last. A cut at 12 characters can
            // therefore leave a trailing underscore, as in "ana maria lopez" becoming
            // "ana_maria_lo" while another name may end with "_".
            var slug = sb.ToString();
            while (slug.Contains("__")) slug = slug.Replace("__", "_");
            slug = slug.Trim('_');

            if (slug.Length > MaxSlugLength) slug = slug.Substring(0, MaxSlugLength);

            return slug;
        }

        private static string BuildHexSuffix(int length)
        {
            var sb = new StringBuilder(length);
            const string hex = "0123456789abcdef";
            for (var i = 0; i < length; i++)
            {
                // UnityEngine.Random.Range with ints excludes the max, so indexes 0 to 15 are
                // chosen; this gives 16^4 = 65536 possible suffixes, and no uniqueness check is
                // made against existing ids.
                sb.Append(hex[Random.Range(0, hex.Length)]);
            }

            return sb.ToString();
        }
    }
}
