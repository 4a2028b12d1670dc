/*
 * Configures MvvmCross JSON localization to read one text resource from the application's
 * assembly. The base class gets the assembly name and the resource name, ResourceFiles maps that
 * single name, and ReadResourceText finds the embedded resource whose name ends in the requested
 * file name. After every load the language binder is told that the texts changed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MvvmCross.Plugin.JsonLocalization;
using MvvmCross.ViewModels;
using Prinonor.Common;

namespace Prinonor.MvvmCross.Plugins.Localisation
{
    /// <summary>
    /// Loads the application's texts from the JSON resource "Text.json" embedded in the
    /// application's assembly; there is one language, so every culture gets that resource.
    /// </summary>
    public class TextProviderBuilder : MvxTextProviderBuilder
    {
        public const string TextResource = "Text";

        private readonly IMvxApplication _application;

        public TextProviderBuilder(IMvxApplication application)
            : base(application.NotNull().GetType().Assembly.GetName().Name, TextResource)
        {
            _application = application;
        }

        protected override IDictionary<string, string> ResourceFiles => new Dictionary<string, string> { { TextResource, TextResource } };

        public override void LoadResources(string whichLocalisationFolder)
        {
            base.LoadResources(whichLocalisationFolder);
            // Runs after the base load, so bindings refresh against the texts just loaded.
            EventedLanguageBinder.Default.NotifyLanguageChanged();
        }

        protected override string ReadResourceText(string path)
        {
            var assembly = _application.GetType().Assembly;
            // Matches on the file name after a dot, so any namespace prefix of the embedded
            // resource is accepted; the first match wins.
            var name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + Path.GetFileName(path)));
            if (name == null)
            {
                return null;
            }
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
