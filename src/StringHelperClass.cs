using System.Text;

/// <summary>
/// Stands in for Java's <c>new String(byte[])</c>.
/// </summary>
public static class StringHelperClass
{
    /// <summary>
    /// Decodes the bytes as UTF-8 text.
    /// </summary>
    public static string NewString(byte[] bytes)
    {
        return Encoding.UTF8.GetString(bytes);
    }
}
