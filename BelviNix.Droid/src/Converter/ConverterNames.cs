namespace BelviNix.Droid.Converter
{
    /// <summary>
    /// Names under which bindings find the value converters.
    /// </summary>
    public static class ConverterNames
    {
        public const string Visibility = "Visibility";
        public const string BooleanInverter = "BooleanInverter";
    }
}
