using System.Text.Json;
using System.Text.Json.Serialization;

namespace garsaLio.Utils;

/// <summary>
/// Base for JSON-backed settings; derived types are serialized by their runtime type so their own
/// properties are written.
/// </summary>
public abstract class ConfigFile
{
    /// <summary>
    /// Default filename used for configuration files.
    /// </summary>
    public static string ConfigDefaultFileName { get; set; } = "config.json";

    /// <summary>
    /// When enabled, automatically creates a new configuration file if one doesn't exist.
    /// </summary>
    public static bool ConfigAutoCreate { get; set; } = true;

    /// <summary>
    /// When enabled, automatically saves the configuration after loading.
    /// </summary>
    public static bool ConfigAutoUpdate { get; set; } = true;

    /// <summary>
    /// JSON serialization options used when reading and writing config files.
    /// </summary>
    public static JsonSerializerOptions ConfigOptions { get; set; } = new JsonSerializerOptions
    {
        WriteIndented = true,
        AllowTrailingCommas = true,
        PropertyNameCaseInsensitive = true,
    };

    /// <summary>
    /// The filename of the currently loaded configuration file.
    /// </summary>
    [JsonIgnore]
    public string ConfigFileName { get; private set; } = ConfigDefaultFileName;

    /// <summary>
    /// Loads the default configuration file into an instance of the specified type.
    /// See <seealso cref="Load(string, Type, out ConfigFile)"/> for more details on load behavior.
    /// </summary>
    /// <param name="configType">The type of configuration to load.</param>
    /// <param name="config">The loaded or newly created configuration instance.</param>
    /// <returns>True if the configuration was loaded from file; otherwise false.</returns>
    public static bool Load(Type configType, out ConfigFile? config) => Load(ConfigDefaultFileName, configType, out config);

    /// <summary>
    /// Loads a configuration file into an instance of the specified type.
    /// If the file doesn't exist and <see cref="ConfigAutoCreate"/> is enabled, a new file will be created.
    /// If loading succeeds and <see cref="ConfigAutoUpdate"/> is enabled, the configuration will be saved.
    /// </summary>
    /// <param name="filename">The configuration filename to load.</param>
    /// <param name="configType">The type of configuration to load (must derive from ConfigFile).</param>
    /// <param name="config">The loaded or newly created configuration instance.</param>
    /// <returns>True if the configuration was loaded from file; false if a new configuration was created.</returns>
    /// <exception cref="ArgumentException">Thrown if configType doesn't derive from ConfigFile.</exception>
    public static bool Load(string filename, Type configType, out ConfigFile? config)
    {
        // Checked before any file access so a wrong type fails without touching the disk.
        if (!typeof(ConfigFile).IsAssignableFrom(configType))
            throw new ArgumentException($"Type must be derived from {typeof(ConfigFile)}", nameof(configType));

        if (File.Exists(filename))
        {
            var content = File.ReadAllText(filename);
            // A file holding JSON null gives null here and falls through to creating a fresh
            // instance, which may then overwrite that file.
            config = (ConfigFile?)JsonSerializer.Deserialize(content, configType, ConfigOptions);

            if (config != null)
            {
                config.ConfigFileName = filename;
                // Saving straight after load writes back properties the file lacked, filled in
                // with their defaults.
                if (ConfigAutoUpdate)
                    config.Save();
                return true;
            }
        }

        // The type needs a public parameterless constructor, or this throws.
        config = (ConfigFile?)Activator.CreateInstance(configType);
        config!.ConfigFileName = filename;
        if (ConfigAutoCreate)
            config.Save();
        return false;
    }

    /// <summary>
    /// Loads the default configuration file into an instance of the specified type.
    /// See <seealso cref="Load{T}(string, out T)"/> for more details on load behavior.
    /// </summary>
    /// <typeparam name="T">The type of configuration to load.</typeparam>
    /// <param name="config">The loaded or newly created configuration instance.</param>
    /// <returns>True if the configuration was loaded from file; otherwise false.</returns>
    public static bool Load<T>(out T? config) where T : ConfigFile => Load<T>(ConfigDefaultFileName, out config);

    /// <summary>
    /// Loads a configuration file into an instance of the specified type.
    /// If the file doesn't exist and <see cref="ConfigAutoCreate"/> is enabled, a new file will be created.
    /// If loading succeeds and <see cref="ConfigAutoUpdate"/> is enabled, the configuration will be saved.
    /// </summary>
    /// <typeparam name="T">The type of configuration to load (must derive from ConfigFile).</typeparam>
    /// <param name="filename">The configuration filename to load.</param>
    /// <param name="config">The loaded or newly created configuration instance.</param>
    /// <returns>True if the configuration was loaded from file; false if a new configuration was created.</returns>
    public static bool Load<T>(string filename, out T? config) where T : ConfigFile
    {
        bool result = Load(filename, typeof(T), out ConfigFile? tempConfig);
        // Always succeeds since Load was called with typeof(T).
        config = (T?)tempConfig;
        return result;
    }

    /// <summary>
    /// Saves the current configuration to its file (as set when loaded).
    /// </summary>
    public void Save() => Save(ConfigFileName);

    /// <summary>
    /// Saves the current configuration state to the specified file.
    /// </summary>
    /// <param name="filename">The filename to save the configuration to.</param>
    public void Save(string filename)
    {
        string content = JsonSerializer.Serialize(this, GetType(), ConfigOptions);
        File.WriteAllText(filename, content);
    }
}

public abstract class ConfigFile<T> : ConfigFile where T : ConfigFile
{
    /// <summary>
    /// The global configuration instance loaded from the type-specific config file.
    /// Available after calling Load() methods.
    /// </summary>
    protected static ConfigFile? globalLoaded { get; private set; }
    /// <summary>
    /// Null when no Load has run, or when a type other than T was loaded, because the cast yields
    /// null rather than throwing.
    /// </summary>
    public static T? Global => (T?)globalLoaded;

    public static bool Load(out T? config) => Load<T>(ConfigDefaultFileName, out config);
    public static bool Load(string filename, out T? config) => Load<T>(filename, out config);

    /// <summary>
    /// Loads the configuration for type T from the default config file.
    /// The result is stored in the <see cref="Global"/> variable.
    /// </summary>
    public static bool Load() => Load(ConfigDefaultFileName);

    /// <summary>
    /// Loads the configuration for type T from the specified config file.
    /// The result is stored in the <see cref="Global"/> variable.
    /// </summary>
    public static bool Load(string filename) => Load(filename, typeof(T));
    public static bool Load(Type configType) => Load(ConfigDefaultFileName, configType);

    /// <summary>
    /// Loads the configuration for type <paramref name="configType"/> from the specified config file.
    /// The result is stored in the <see cref="Global"/> variable.
    /// </summary>
    public static bool Load(string filename, Type configType)
    {
        // The instance is kept whether it came from the file or was newly created.
        bool result = ConfigFile.Load(filename, configType, out ConfigFile? tempConfig);
        globalLoaded = tempConfig;
        return result;
    }

    /// <summary>
    /// Loads the configuration for type <typeparamref name="T0"/> from the default config file.
    /// </summary>
    public static bool Load<T0>() => Load(ConfigDefaultFileName, typeof(T0));

    /// <summary>
    /// Loads the configuration for type <typeparamref name="T0"/> from the specified config file.
    /// </summary>
    public static bool Load<T0>(string filename) => Load(filename, typeof(T0));

    /// <summary>
    /// Saves the global loaded configuration to its file path.
    /// Does nothing if no configuration has been loaded.
    /// </summary>
    public static void SaveGlobal()
    {
        if (globalLoaded != null)
            globalLoaded.Save();
    }

    /// <summary>
    /// Saves the global loaded configuration to the specified file path.
    /// Does nothing if no configuration has been loaded.
    /// </summary>
    /// <param name="filename">The filename to save the configuration to.</param>
    public static void SaveGlobal(string filename)
    {
        if (globalLoaded != null)
            globalLoaded.Save(filename);
    }
}
