/*
 * Tests CommandLineParser option rules and help text, StringConverter parsing and custom
 * converters, and ConfigFile loading and saving. Parser builds a fresh parser each time, with a
 * required int count, a mode string defaulting to fast, a verbose switch and a string file at
 * position 0. StringConverter registrations and ConfigFile Global are static, so the order of
 * steps inside each test matters.
 */
using garsaLio.Utils;
using Xunit;

namespace garsaLio.Tests;

public class UtilsTests
{
    static CommandLineParser Parser() => new(p =>
    {
        p.Register<int>("count", "n", true);
        p.Register<string>("mode", "m", false, "fast");
        p.RegisterSwitch("verbose", "v");
        p.Register<string>("file", 0);
    });

    [Fact]
    public void CommandLineParsing()
    {
        // "--count 3" sets count, "input.txt" fills position 0, and "-v" sets verbose to true.
        var result = Parser().Process(["--count", "3", "input.txt", "-v"]);

        Assert.True(result.IsValid);
        Assert.Equal(3, result.Get<int>("count"));
        Assert.Equal(3, result[0]);
        Assert.Equal("fast", result["mode"]);
        Assert.True(result.Get<bool>("verbose"));
        // The lookup succeeds with "FILE", so option names match regardless of case.
        Assert.True(result.TryGet<string>("FILE", out var file));
        Assert.Equal("input.txt", file);
        Assert.False(result.TryGet<int>("none", out _));

        var help = Parser().GenerateHelp();
        Assert.Contains("-count <Int32> (-n) [required]", help);
        Assert.Contains("-mode <String> (-m) [default: fast]", help);
        Assert.Contains("-verbose (-v)", help);
        Assert.Contains("-file <String> [pos:0]", help);
    }

    [Fact]
    public void CommandLineRules()
    {
        // The whole command line may be one string; with count absent it is listed in Missing.
        var missing = Parser().Process("-v true");
        Assert.Equal(["count"], missing.Missing);

        // A switch takes a following false, and "-n:5" gives the value after a colon.
        var inline = Parser().Process("-v false -n:5 data.bin");
        Assert.Equal((false, 5, "data.bin"), (inline.Get<bool>("verbose"), inline.Get<int>("count"), inline.Get<string>("file")));

        // A switch followed by a word that is not a boolean stays true, and the word goes to the
        // positional slot.
        var positional = Parser().Process("-v data.bin -n 7");
        Assert.Equal((true, 7, "data.bin"), (positional.Get<bool>("verbose"), positional.Get<int>("count"), positional.Get<string>("file")));

        // "x" fails int conversion, so count is reported missing instead of throwing; the quoted
        // value stays one argument.
        var unconverted = Parser().Process("-n x -m \"very slow\"");
        Assert.Equal(["count"], unconverted.Missing);
        Assert.Equal("very slow", unconverted["mode"]);

        CommandLineParser? kept = null;
        _ = new CommandLineParser(p => kept = p);
        // Registering after the constructor's callback has returned throws.
        Assert.Throws<InvalidOperationException>(() => kept!.Register<int>("late"));

        Assert.Equal(["a", "b c", "d e"], CommandLineParser.SplitToArgs("a \"b c\" 'd e'"));
        // Both quote styles group words; a custom separator replaces whitespace.
        Assert.Equal(["a", "b c", "d"], CommandLineParser.SplitToArgs("a,\"b c\",d", ","));
    }

    enum Color { Red = 1, Green = 2 }
    record struct Size(int Width, int Height);

    [Fact]
    public void StringConversion()
    {
        // Surrounding spaces are trimmed, "1" converts to true, enums accept a case-insensitive
        // name or a number, and "1,000" is rejected for int.
        Assert.Equal(42, StringConverter.Convert<int>(" 42 "));
        Assert.Equal(1.5, StringConverter.Convert<double>("1.5"));
        Assert.True(StringConverter.TryConvert<bool>("1", out var on) && on);
        Assert.Equal(5, StringConverter.Convert<int?>("5"));
        Assert.Equal(Color.Green, StringConverter.Convert<Color>("green"));
        Assert.Equal(Color.Green, StringConverter.Convert("2", typeof(Color)));
        Assert.False(StringConverter.TryConvert<int>("1,000", out _));
        Assert.False(StringConverter.TryConvert<char>("ab", out _));
        Assert.Throws<InvalidCastException>(() => StringConverter.Convert<int>("x"));
        // Size has no converter yet, so this must run before the registration below.
        Assert.Throws<InvalidCastException>(() => StringConverter.Convert("x", typeof(Size)));

        StringConverter.Register((string s, out Size r) =>
        {
            var parts = s.Split('x');
            r = parts.Length == 2 ? new(int.Parse(parts[0]), int.Parse(parts[1])) : default;
            return parts.Length == 2;
        });
        // A converter registered for Size also serves Size?.
        Assert.True(StringConverter.HasConverter<Size?>());
        Assert.Equal(new Size(2, 3), StringConverter.Convert<Size?>("2x3"));
    }

    public class TestSettings : ConfigFile<TestSettings>
    {
        public int Port { get; set; } = 80;
        public string Name { get; set; } = "local";
    }

    [Fact]
    public void SettingsFiles()
    {
        var path = Path.Combine(Path.GetTempPath(), $"garsaLio-{Guid.NewGuid():N}.json");
        try
        {
            // A missing file returns false and leaves Global holding the defaults; SaveGlobal then
            // writes back to that same path.
            Assert.False(TestSettings.Load(path));
            Assert.Equal(80, TestSettings.Global!.Port);
            TestSettings.Global.Port = 81;
            TestSettings.SaveGlobal();
            Assert.Contains("\"Port\": 81", File.ReadAllText(path));

            // A lowercase key and a trailing comma are accepted, giving 82.
            File.WriteAllText(path, "{ \"port\": 82, }");
            Assert.True(ConfigFile.Load<TestSettings>(path, out var loaded));
            Assert.Equal(82, loaded!.Port);
            // Name is in the file after loading, so Load rewrites it, filling in defaults.
            Assert.Contains("\"Name\": \"local\"", File.ReadAllText(path));

            // Asking for a type that is not a ConfigFile throws.
            Assert.Throws<ArgumentException>(() => ConfigFile.Load(path, typeof(string), out _));
        }
        finally
        {
            File.Delete(path);
        }
    }
}
