namespace ObleNex.CrossCuttingConcerns
{
    internal static class UrlUtilities
    {
        /// <summary>
        /// Joins two URL parts with exactly one slash between them.
        /// </summary>
        internal static string UriCombine(string first, string second)
        {
            return $"{first.TrimEnd('/')}/{second.TrimStart('/')}";
        }
    }
}
