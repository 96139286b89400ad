/// <summary>
/// Holds two internal string constants with version numbers for Fody and PropertyChanged.
/// </summary>
class ProcessedByFody
{
    internal const string FodyVersion = "5.0.6.0";
    internal const string PropertyChanged = "3.0.1.0";
}
