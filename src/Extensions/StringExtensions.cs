using System;

/// <summary>
/// String helpers used across the project (PhrasePanel also calls IsNull by the class name).
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// True for null, empty or only white space.
    /// </summary>
    public static bool IsNull(this string value)
    {
        return string.IsNullOrWhiteSpace(value);
    }

    /// <summary>
    /// The path or name without its file extension: "voices/hello.wav" gives "voices/hello".
    /// A dot inside a folder name is not taken for an extension.
    /// </summary>
    public static string WithNoExtension(this string value)
    {
        if (string.IsNullOrEmpty(value)) return value;

        int dot = value.LastIndexOf('.');
        int separator = Math.Max(value.LastIndexOf('/'), value.LastIndexOf('\\'));
        return dot > separator ? value.Substring(0, dot) : value;
    }

    /// <summary>
    /// The text with every line break taken out.
    /// </summary>
    public static string RemoveLineEndings(this string value)
    {
        if (string.IsNullOrEmpty(value)) return value;

        return value
            .Replace("\r", string.Empty)
            .Replace("\n", string.Empty)
            .Replace("\u2028", string.Empty)
            .Replace("\u2029", string.Empty);
    }

    /// <summary>
    /// The animator's body animation with this name (EnumsHolder.AnimationBody and
    /// AnimatorController.Animation share their names); the first one for an unknown name.
    /// </summary>
    public static AnimatorController.Animation AsBodyAnimEnum(this string value)
    {
        return ParseByName<AnimatorController.Animation>(value);
    }

    /// <summary>
    /// The animator's facial expression with this name; the first one for an unknown name.
    /// </summary>
    public static AnimatorController.FacialExpression AsFacialAnimEnum(this string value)
    {
        return ParseByName<AnimatorController.FacialExpression>(value);
    }

    static T ParseByName<T>(string value) where T : struct, Enum
    {
        if (!value.IsNull())
        {
            string name = value.Trim();
            // Names only: a number such as "3" is not taken as a value.
            foreach (string known in Enum.GetNames(typeof(T)))
            {
                if (string.Equals(known, name, StringComparison.OrdinalIgnoreCase))
                {
                    return (T)Enum.Parse(typeof(T), known);
                }
            }
        }

        T[] values = (T[])Enum.GetValues(typeof(T));
        return values.Length > 0 ? values[0] : default;
    }
}
