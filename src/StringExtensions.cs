/// <summary>
/// String helpers used as "{0}...".F(args).
/// </summary>
public static class StringExtensions
{
    public static string F(this string format, params object[] args)
    {
        return string.Format(format, args);
    }
}
