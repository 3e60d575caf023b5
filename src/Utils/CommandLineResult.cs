/*
 * Holds the typed values and missing names from CommandLineParser.Process, keyed
 * case-insensitively by parameter name; IsValid is true only when nothing is missing.
 */
using System.Collections.ObjectModel;

namespace garsaLio.Utils;

public class CommandLineResult
{
    private readonly Dictionary<string, object?> _values;

    public ReadOnlyCollection<string> Missing { get; }
    public bool IsValid => Missing.Count == 0;

    internal CommandLineResult(Dictionary<string, object?> values, List<string> missing)
    {
        _values = values; // Take ownership; caller must not mutate after this
        Missing = missing.AsReadOnly();
    }

    public object? this[string name] => _values.TryGetValue(name, out var v) ? v : null;
    /// <summary>
    /// The index counts entries in dictionary enumeration order, not a parameter's registered
    /// position, and it throws when out of range.
    /// </summary>
    public object? this[int index] => _values.Values.ElementAt(index);
    public ICollection<object?> Values => _values.Values;

    public T? Get<T>(string name) =>
        _values.TryGetValue(name, out var v) ? (T?)v : default;

    public T? Get<T>(int index) =>
        (T?)_values.Values.ElementAt(index);

    public bool TryGet<T>(string name, out T? value)
    {
        if (_values.TryGetValue(name, out var raw)) { value = (T?)raw; return true; }
        value = default;
        return false;
    }
}
