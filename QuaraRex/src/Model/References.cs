namespace QuaraRex.Model
{
    /// <summary>
    /// The order of a reference series such as "CREF0041": by the number after its prefix, so
    /// "CREF10000" comes after "CREF9999" once the series outgrows its digits. A reference without
    /// a number comes last (its series then falls back to MAX(ID)), a missing one first.
    /// </summary>
    public static class References
    {
        public static int Order(string reference, string prefix)
        {
            int number;
            if (reference == null) return -1;
            return int.TryParse(reference.Replace(prefix, ""), out number) ? number : int.MaxValue;
        }
    }
}
