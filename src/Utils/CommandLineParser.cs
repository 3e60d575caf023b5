/*
 * Parses command-line arguments against typed parameters that are declared only inside the
 * callback given to the constructor. Process sorts each argument into a named option or a
 * positional value and collects the raw strings by key. It then resolves each registration by
 * name, shortcut or position and converts the string through StringConverter. Values that are
 * absent or fail to convert fall back to the default, or are listed as missing when required.
 * SplitToArgs turns a single command-line string into the array that Process expects.
 */
using System.Text.RegularExpressions;

namespace garsaLio.Utils;

public class CommandLineParameter
{
    public string Name { get; }
    public string? Shortcut { get; }
    public int? Index { get; }
    public Type Type { get; }
    public bool IsRequired { get; }
    public object? DefaultValue { get; }

    internal CommandLineParameter(string name, string? shortcut, int? index, Type type, bool isRequired, object? defaultValue)
    {
        Name = name;
        Shortcut = shortcut;
        Index = index;
        Type = type;
        IsRequired = isRequired;
        DefaultValue = defaultValue;
    }
}

public class CommandLineParser
{
    /// <summary>
    /// Group 2 is a prefix of one or two of -, +, / or \, group 3 is the name up to the first colon
    /// and group 4 is the rest; e.g. "--port:8080" gives port and 8080, "-v" gives v and an empty
    /// value, and "file.txt" matches only the fallback, leaving group 3 empty.
    /// </summary>
    private static readonly Regex RegexCommand = new(@"(([-+\/\\]{1,2})([^:]+):?(.*)|.+)", RegexOptions.Compiled);
    /// <summary>
    /// Each match is a double-quoted run, a single-quoted run or a run of non-spaces, with one
    /// trailing space consumed; the quotes stay outside the capture groups.
    /// </summary>
    private static readonly Regex RegexArgs = new(@"""([^""]+)"" ?|'([^']+)' ?|([^ ]+) ?", RegexOptions.Compiled);

    public IReadOnlyList<CommandLineParameter> Parameters => _registrations;

    // Registration phase
    private List<CommandLineParameter> _building = [];

    // Sealed after construction for thread-safe Process()
    private CommandLineParameter[] _registrations;
    private HashSet<string> _boolNames;

    /// <summary>
    /// The callback must make all its Register calls before returning; afterwards boolean names and
    /// shortcuts are indexed for Process, and nulling the list makes later Register calls throw.
    /// </summary>
    public CommandLineParser(Action<CommandLineParser> register)
    {
        register(this);
        _registrations = _building.ToArray();
        _boolNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var reg in _registrations)
            if (reg.Type == typeof(bool))
            {
                _boolNames.Add(reg.Name);
                if (reg.Shortcut != null) _boolNames.Add(reg.Shortcut);
            }
        _building = null;
    }

    public void Register(string name, Type type, bool required = false, object? defaultValue = null) =>
        Register(name, null, -1, type, required, defaultValue);

    public void Register(string name, string shortcut, Type type, bool required = false, object? defaultValue = null) =>
        Register(name, shortcut, -1, type, required, defaultValue);

    // Index param to bypass resolution as name.
    public void Register(string name, int index, Type type, bool required = false, object? defaultValue = null) =>
        Register(name, null, index, type, required, defaultValue);

    /// <summary>
    /// Names are lowercased and -1 maps to no index; a boolean with no default gets false, so an
    /// absent switch reads as false rather than null.
    /// </summary>
    public void Register(string name, string? shortcut, int index, Type type, bool required = false, object? defaultValue = null)
    {
        if (_building == null)
            throw new InvalidOperationException("Cannot register parameters after construction.");

        _building.Add(new CommandLineParameter(name.ToLower(), shortcut?.ToLower(),
            index != -1 ? index : null, type,
            required, type == typeof(bool) && defaultValue == null ? false : defaultValue));
    }

    /// <summary>
    /// For a value type T an omitted default is default(T), e.g. 0 for int rather than null, so
    /// GenerateHelp shows it as a default.
    /// </summary>
    public void Register<T>(string name, bool required = false, T? defaultValue = default) =>
        Register(name, typeof(T), required, defaultValue);

    public void Register<T>(string name, string shortcut, bool required = false, T? defaultValue = default) =>
        Register(name, shortcut, typeof(T), required, defaultValue);

    public void Register<T>(string name, int index, bool required = false, T? defaultValue = default) =>
        Register(name, index, typeof(T), required, defaultValue);

    public void Register<T>(string name, string? shortcut, int index, bool required = false, T? defaultValue = default) =>
        Register(name, shortcut, index, typeof(T), required, defaultValue);

    public void RegisterSwitch(string name, string? shortcut = null) =>
        Register(name, shortcut, typeof(bool), false, false);

    // --- Processing ---

    public CommandLineResult Process(IEnumerable<string> args)
    {
        // Materialize
        var argArray = args as string[] ?? args.ToArray();
        var parsed = new Dictionary<string, string?>(argArray.Length, StringComparer.OrdinalIgnoreCase);
        int positionalIndex = 0;

        for (int i = 0; i < argArray.Length; i++)
        {
            var m = RegexCommand.Match(argArray[i]);
            if (m.Groups[3].Length > 0)
            {
                var key = m.Groups[3].Value.ToLower();

                if (!string.IsNullOrEmpty(m.Groups[4].Value))
                {
                    parsed[key] = m.Groups[4].Value;
                }
                else if (_boolNames.Contains(key))
                {
                    // A boolean option takes the next argument only when it is true, false, 1 or
                    // 0, so "-v input.txt" stores null for v, which later reads as true, and
                    // leaves input.txt positional.
                    if (i + 1 < argArray.Length && IsBoolToken(argArray[i + 1]))
                        parsed[key] = argArray[++i];
                    else
                        parsed[key] = null;
                }
                else if (i + 1 < argArray.Length)
                {
                    // A non-boolean option without an inline value always consumes the next
                    // argument, whatever it looks like.
                    parsed[key] = argArray[++i];
                }
                else
                {
                    parsed[key] = null;
                }
            }
            else
            {
                // Positional values are keyed "0", "1" and so on in order; TryGetRaw looks these
                // keys up through Index.
                parsed[positionalIndex++.ToString()] = m.Groups[1].Value;
            }
        }

        var values = new Dictionary<string, object?>(_registrations.Length, StringComparer.OrdinalIgnoreCase);
        var missing = new List<string>();

        foreach (var reg in _registrations)
        {
            if (TryGetRaw(parsed, reg, out var raw))
            {
                if (reg.Type == typeof(bool) && raw == null)
                {
                    values[reg.Name] = true;
                }
                else if (StringConverter.TryConvert(raw, reg.Type, out var typed))
                {
                    values[reg.Name] = typed;
                }
                else if (reg.IsRequired)
                {
                    // A value that fails conversion is handled like an absent one: a required
                    // parameter is reported missing, and any other takes its default.
                    missing.Add(reg.Name);
                }
                else
                {
                    values[reg.Name] = reg.DefaultValue;
                }
            }
            else if (reg.IsRequired)
            {
                missing.Add(reg.Name);
            }
            else
            {
                values[reg.Name] = reg.DefaultValue;
            }
        }

        return new CommandLineResult(values, missing);
    }

    public string GenerateHelp()
    {
        var sb = new System.Text.StringBuilder();
        foreach (var reg in _registrations)
        {
            sb.Append("  ");
            // Each line looks like "  -port <Int32> (-p) [pos:0] [default: 8080]"; booleans print
            // without a type and never show a default.
            sb.Append(reg.Type == typeof(bool) ? $"-{reg.Name}" : $"-{reg.Name} <{reg.Type.Name}>");
            if (reg.Shortcut != null) sb.Append($" (-{reg.Shortcut})");
            if (reg.Index.HasValue) sb.Append($" [pos:{reg.Index}]");
            if (reg.IsRequired)
                sb.Append(" [required]");
            else if (reg.Type != typeof(bool) && reg.DefaultValue != null)
                sb.Append($" [default: {reg.DefaultValue}]");
            sb.AppendLine();
        }
        return sb.ToString();
    }

    private static bool IsBoolToken(string s) =>
        s.Equals("true", StringComparison.OrdinalIgnoreCase) ||
        s.Equals("false", StringComparison.OrdinalIgnoreCase) ||
        s == "1" || s == "0";

    private static bool TryGetRaw(Dictionary<string, string?> parsed, CommandLineParameter reg, out string? value)
    {
        // Lookup order is name, then shortcut, then position, so a named value wins over a
        // positional one.
        if (parsed.TryGetValue(reg.Name, out value)) return true;
        if (reg.Shortcut != null && parsed.TryGetValue(reg.Shortcut, out value)) return true;
        if (reg.Index != null && parsed.TryGetValue(reg.Index.Value.ToString(), out value)) return true;
        value = null;
        return false;
    }

    public CommandLineResult Process(string commandline) => Process(SplitToArgs(commandline));

    /// <summary>
    /// Takes the last non-empty group of each match, which is the inner text without quotes; e.g. a
    /// "b c" 'd' splits into a, b c and d.
    /// </summary>
    public static string[] SplitToArgs(string commandline) =>
        RegexArgs.Matches(commandline)
            .Select(m => m.Groups.Values.Last(g => g.Value != "").Value)
            .ToArray();

    /// <summary>
    /// Splits the same way with separator in place of the space; e.g. with "," the string a,"b,c",d
    /// gives a, b,c and d.
    /// </summary>
    public static string[] SplitToArgs(string commandline, string separator)
    {
        string esc = Regex.Escape(separator);
        return Regex.Matches(commandline, $@"""([^""]+)""{esc}?|'([^']+)'{esc}?|([^{esc}]+){esc}?")
            .Select(m => m.Groups.Values.Last(g => g.Value != "").Value)
            .ToArray();
    }
}
