/*
 * Version made of three non-negative integers that parses from "major.minor" or
 * "major.minor.patch" text and converts to and from a fixed-width row key string. Comparison runs
 * on major, then minor, then patch, and the operators place null below every version. Zero padding
 * in the row key makes string order of keys follow numeric order within the padded widths, and
 * ParseFromRowKey reads back what ToZeroPaddedRowKey writes.
 */
namespace QUAVAZO.Solutions;

using System;



public class SolutionVersion : IComparable<SolutionVersion>, IEquatable<SolutionVersion>
{
    public int Major { get; }
    public int Minor { get; }
    public int Patch { get; }

    public SolutionVersion(int major, int minor, int patch)
    {
        if (major < 0 || minor < 0 || patch < 0)
            throw new ArgumentException("Version components must be non-negative.");

        Major = major;
        Minor = minor;
        Patch = patch;
    }

    public string MajorMinorPrefix => $"{Major}.{Minor}";

    /// <summary>
    /// Major and minor take four digits each with no separator between them, and patch takes eight
    /// digits after the dot: version 1.2.3 becomes "version:00010002.00000003".
    /// </summary>
    public string ToZeroPaddedRowKey()
    {
        return $"version:{Major:D4}{Minor:D4}.{Patch:D8}";
    }

    public static string ToZeroPaddedRowKey(int major, int minor, int patch)
    {
        return $"version:{major:D4}{minor:D4}.{patch:D8}";
    }

    /// <summary>
    /// Yields the key up to and including the dot, e.g. "version:00010002." for 1.2, so a caller
    /// can match every patch of one major.minor line by prefix.
    /// </summary>
    public static string ToZeroPaddedRowKeyPrefix(int major, int minor)
    {
        return $"version:{major:D4}{minor:D4}.";
    }

    /// <summary>
    /// Returns a new instance and leaves the current one unchanged.
    /// </summary>
    public SolutionVersion IncrementPatch()
    {
        return new SolutionVersion(Major, Minor, Patch + 1);
    }

    /// <summary>
    /// A missing patch defaults to 0. Non-numeric parts throw from int.Parse, and negative parts
    /// throw ArgumentException from the constructor.
    /// </summary>
    public static SolutionVersion Parse(string version)
    {
        if (string.IsNullOrWhiteSpace(version))
            throw new ArgumentException("Version string cannot be null or empty.");

        var parts = version.Split('.');
        if (parts.Length == 2)
        {
            return new SolutionVersion(int.Parse(parts[0]), int.Parse(parts[1]), 0);
        }

        if (parts.Length == 3)
        {
            return new SolutionVersion(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
        }

        throw new FormatException($"Invalid version format: '{version}'. Expected 'major.minor' or 'major.minor.patch'.");
    }

    public static bool TryParse(string version, out SolutionVersion result)
    {
        result = null;
        if (string.IsNullOrWhiteSpace(version))
            return false;

        var parts = version.Split('.');
        // Unlike Parse, every failure, including negative components, returns false with result
        // null instead of throwing.
        if (parts.Length is < 2 or > 3)
            return false;

        if (!int.TryParse(parts[0], out var major) || !int.TryParse(parts[1], out var minor))
            return false;

        var patch = 0;
        if (parts.Length == 3 && !int.TryParse(parts[2], out patch))
            return false;

        if (major < 0 || minor < 0 || patch < 0)
            return false;

        result = new SolutionVersion(major, minor, patch);
        return true;
    }

    public static SolutionVersion ParseFromRowKey(string rowKey)
    {
        if (string.IsNullOrWhiteSpace(rowKey) || !rowKey.StartsWith("version:"))
            throw new FormatException($"Invalid version row key: '{rowKey}'.");

        var suffix = rowKey.Substring("version:".Length);
        var dotIndex = suffix.IndexOf('.');
        // Requires at least eight characters before the dot so both four-digit substrings can be
        // read: "version:00010002.00000003" gives dotIndex 8, major 1, minor 2 and patch 3.
        if (dotIndex < 0 || dotIndex < 8)
            throw new FormatException($"Invalid version row key encoding: '{rowKey}'.");

        var majorMinor = suffix.Substring(0, dotIndex);
        var patchStr = suffix.Substring(dotIndex + 1);

        var major = int.Parse(majorMinor.Substring(0, 4));
        var minor = int.Parse(majorMinor.Substring(4, 4));
        var patch = int.Parse(patchStr);

        return new SolutionVersion(major, minor, patch);
    }

    public int CompareTo(SolutionVersion other)
    {
        // A null other sorts before this instance.
        if (other is null)
            return 1;

        var cmp = Major.CompareTo(other.Major);
        if (cmp != 0) return cmp;
        cmp = Minor.CompareTo(other.Minor);
        if (cmp != 0) return cmp;
        return Patch.CompareTo(other.Patch);
    }

    public bool Equals(SolutionVersion other)
    {
        if (other is null) return false;
        return Major == other.Major && Minor == other.Minor && Patch == other.Patch;
    }

    public override bool Equals(object obj) => Equals(obj as SolutionVersion);
    public override int GetHashCode() => HashCode.Combine(Major, Minor, Patch);
    public override string ToString() => $"{Major}.{Minor}.{Patch}";

    /// <summary>
    /// Null operands compare as the lowest value: two nulls are equal, and null &lt; v is true for
    /// any non-null v.
    /// </summary>
    public static bool operator ==(SolutionVersion left, SolutionVersion right) => left is null ? right is null : left.Equals(right);
    public static bool operator !=(SolutionVersion left, SolutionVersion right) => !(left == right);
    public static bool operator <(SolutionVersion left, SolutionVersion right) => left is null ? right is not null : left.CompareTo(right) < 0;
    public static bool operator >(SolutionVersion left, SolutionVersion right) => left is not null && left.CompareTo(right) > 0;
    public static bool operator <=(SolutionVersion left, SolutionVersion right) => left is null || left.CompareTo(right) <= 0;
    public static bool operator >=(SolutionVersion left, SolutionVersion right) => left is null ? right is null : left.CompareTo(right) >= 0;
}
