// Stand-in for MvvmCross localization and the JsonLocalization plugin (not served by NuGet here): only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using MvvmCross.Localization;

namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
        string GetText(string namespaceKey, string typeKey, string name, params object[] formatArgs);
        bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name);
    }

    public interface IMvxLanguageBinder
    {
        string GetText(string entryKey);
        string GetText(string entryKey, params object[] args);
    }

    /// <summary>
    /// Looks texts up through the IMvxTextProvider registered in Mvx.IoCProvider at the time of the
    /// call; with none registered it returns the key.
    /// </summary>
    public class MvxLanguageBinder : IMvxLanguageBinder
    {
        private readonly string _namespaceName;
        private readonly string _typeName;

        public MvxLanguageBinder(string namespaceName = null, string typeName = null)
        {
            _namespaceName = namespaceName;
            _typeName = typeName;
        }

        public virtual string GetText(string entryKey)
        {
            return Mvx.IoCProvider.TryResolve<IMvxTextProvider>(out var provider)
                ? provider.GetText(_namespaceName, _typeName, entryKey)
                : entryKey;
        }

        public virtual string GetText(string entryKey, params object[] args) => string.Format(GetText(entryKey), args);
    }
}

namespace MvvmCross.Plugin.JsonLocalization
{
    /// <summary>
    /// Texts from flat JSON objects (key: text). A lookup tries (namespace, type, name) first, then
    /// the name alone (the last loaded resource wins). A missing key throws KeyNotFoundException,
    /// or gives the key back when built with maskErrors.
    /// </summary>
    public class MvxJsonDictionaryTextProvider : IMvxTextProvider
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _entries = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _byName = new Dictionary<string, string>();
        private readonly bool _maskErrors;

        public MvxJsonDictionaryTextProvider(bool maskErrors = false)
        {
            _maskErrors = maskErrors;
        }

        public void LoadJsonFromText(string namespaceKey, string typeKey, string rawJson)
        {
            var options = new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            var texts = JsonSerializer.Deserialize<Dictionary<string, string>>(rawJson, options)
                ?? throw new FormatException($"The text resource for {namespaceKey}.{typeKey} is empty.");
            lock (_lock)
            {
                foreach (var pair in texts)
                {
                    _entries[LookupKey(namespaceKey, typeKey, pair.Key)] = pair.Value;
                    _byName[pair.Key] = pair.Value;
                }
            }
        }

        public string GetText(string namespaceKey, string typeKey, string name)
        {
            if (TryGetText(out var text, namespaceKey, typeKey, name))
            {
                return text;
            }
            if (_maskErrors)
            {
                return name;
            }
            throw new KeyNotFoundException($"No text for key '{name}' ({LookupKey(namespaceKey, typeKey, name)}): not in the loaded text resources.");
        }

        public string GetText(string namespaceKey, string typeKey, string name, params object[] formatArgs)
        {
            return string.Format(GetText(namespaceKey, typeKey, name), formatArgs);
        }

        public bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name)
        {
            lock (_lock)
            {
                return _entries.TryGetValue(LookupKey(namespaceKey, typeKey, name), out textValue)
                    || (name != null && _byName.TryGetValue(name, out textValue));
            }
        }

        private static string LookupKey(string namespaceKey, string typeKey, string name) => $"{namespaceKey}|{typeKey}|{name}";
    }

    public interface IMvxTextProviderBuilder
    {
        IMvxTextProvider TextProvider { get; }
        void LoadResources(string whichLocalisationFolder);
    }

    /// <summary>
    /// Loads every ResourceFiles entry (type key -> file name without ".json") into TextProvider.
    /// A file is looked for at Root/folder/file.json, then for a culture such as "de-CH" at
    /// Root/de/file.json, then at Root/file.json. ReadResourceText reads a path (relative paths
    /// from the application's base directory) and may be overridden, e.g. for embedded resources.
    /// </summary>
    public abstract class MvxTextProviderBuilder : IMvxTextProviderBuilder
    {
        private readonly MvxJsonDictionaryTextProvider _textProvider;

        protected MvxTextProviderBuilder(string generalNamespaceKey, string rootFolderForResources, bool maskErrors = false)
        {
            GeneralNamespaceKey = generalNamespaceKey;
            RootFolderForResources = rootFolderForResources;
            _textProvider = new MvxJsonDictionaryTextProvider(maskErrors);
        }

        protected string GeneralNamespaceKey { get; }

        protected string RootFolderForResources { get; }

        protected abstract IDictionary<string, string> ResourceFiles { get; }

        public IMvxTextProvider TextProvider => _textProvider;

        public virtual void LoadResources(string whichLocalisationFolder)
        {
            var folders = new List<string>();
            if (!string.IsNullOrEmpty(whichLocalisationFolder))
            {
                folders.Add(whichLocalisationFolder);
                var dash = whichLocalisationFolder.IndexOf('-');
                if (dash > 0)
                {
                    folders.Add(whichLocalisationFolder.Substring(0, dash));
                }
            }
            folders.Add(null);

            foreach (var resource in ResourceFiles)
            {
                string text = null;
                foreach (var folder in folders)
                {
                    text = ReadResourceText(GetResourceFilePath(folder, resource.Value));
                    if (text != null)
                    {
                        break;
                    }
                }
                if (text == null)
                {
                    throw new FileNotFoundException(
                        $"Text resource '{resource.Value}' not found for '{whichLocalisationFolder}' (looked at {string.Join(", ", folders.ConvertAll(f => GetResourceFilePath(f, resource.Value)))}).");
                }
                _textProvider.LoadJsonFromText(GeneralNamespaceKey, resource.Key, text);
            }
        }

        protected virtual string GetResourceFilePath(string whichLocalisationFolder, string whichFile)
        {
            return string.IsNullOrEmpty(whichLocalisationFolder)
                ? $"{RootFolderForResources}/{whichFile}.json"
                : $"{RootFolderForResources}/{whichLocalisationFolder}/{whichFile}.json";
        }

        /// <summary>
        /// The resource's text, or null if there is none at this path.
        /// </summary>
        protected virtual string ReadResourceText(string path)
        {
            var fullPath = Path.IsPathRooted(path) ? path : Path.Combine(AppContext.BaseDirectory, path);
            return File.Exists(fullPath) ? File.ReadAllText(fullPath) : null;
        }
    }
}
